/*
 * Implements IWebServices by turning each call into a GET or POST path, prefixing it with
 * App.BackendUrl in Url, handing it to the injected IRequestProvider, and running the whole async
 * step inside Try, which logs any exception and returns default(T). Query escapes string arguments
 * and Number writes doubles with a culture-invariant round-trip format, so query strings parse the
 * same on every device. Side effects are few: GetAppInfoDetails stores its result in
 * Root.Instance.AppInfoDetail, and SendDevice may load the user through IUserService. GetPlaces
 * and GetPlaceDetails reshape their replies instead of passing them on raw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IPatient.Models.AppInfo;
using IPatient.Models.Arguments;
using IPatient.Models.Auth;
using IPatient.Models.Cards;
using IPatient.Models.Fleet;
using IPatient.Models.HealthTrack;
using IPatient.Models.LookUps;
using IPatient.Models.Maps;
using IPatient.Models.Patient;
using IPatient.Models.Promos;
using IPatient.Models.Tests;
using IPatient.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace IPatient.Services.Web
{
    /// <summary>
    /// Calls the lab's server at App.BackendUrl, read at each call. Every failure (no server, an
    /// error reply, an unreadable body) is caught and gives null, false or an empty result, since
    /// several callers cannot survive an exception.
    /// </summary>
    public class WebServices : IWebServices
    {
        /// <summary>
        /// Does the HTTP and JSON work; the public methods reach it only through Get and Post.
        /// </summary>
        private readonly IRequestProvider _requestProvider;

        /// <summary>
        /// A null provider is not rejected here; each call would then fail inside Try and return
        /// default.
        /// </summary>
        public WebServices(IRequestProvider requestProvider)
        {
            _requestProvider = requestProvider;
        }

        #region Device and app
        /// <summary>
        /// Start-up blocks the UI thread on this for a second, so no continuation needs it. The
        /// result is kept in Root.Instance.AppInfoDetail.
        /// </summary>
        public Task<AppInformationDetail> GetAppInfoDetails()
        {
            // The assignment to Root.Instance.AppInfoDetail comes after the await, so a failed
            // call leaves the earlier stored value untouched.
            return Try(async () =>
            {
                // Device.RuntimePlatform is escaped like any other query value before it goes into
                // the os parameter.
                var info = await Get<AppInformationDetail>($"api/app/info?os={Query(Device.RuntimePlatform)}").ConfigureAwait(false);
                // A reply that deserializes to null is still stored, replacing any earlier value.
                Root.Instance.AppInfoDetail = info;
                return info;
            });
        }

        public Task<bool> RegisterDevice()
        {
            // Register and remove share one argument shape; only the path and IsLogin differ, true
            // here and false for removal.
            return SendDevice("api/device/register", true);
        }

        public Task<bool> RemoveDevice()
        {
            return SendDevice("api/device/remove", false);
        }

        /// <summary>
        /// Sends the signed-in user's first mobile (the stored one while signed in and none is
        /// loaded yet) with this device's push token; false without a user or a token.
        /// </summary>
        private Task<bool> SendDevice(string path, bool isLogin)
        {
            return Try(async () =>
            {
                // Root.Instance.Currentuser wins; otherwise the user is loaded only when
                // App.IsLogin is exactly "True", so "true", null or any other value gives a null
                // user and a false result.
                var user = Root.Instance.Currentuser ?? (App.IsLogin == "True" ? await ViewModelLocator.Resolve<BO.IUserService>().GetUser().ConfigureAwait(false) : null);
                // The first patient with a non-blank mobile is used; a null user or Patients list
                // gives null through the ?. chain.
                var patient = user?.Patients?.FirstOrDefault(p => !string.IsNullOrWhiteSpace(p.Mobile));
                string token = App.NotificationToken;
                // Both checks run before any network call, so a blank token returns false without
                // contacting the server.
                if (patient == null || string.IsNullOrWhiteSpace(token))
                {
                    return false;
                }
                var argument = new DeviceRegisterationArgument
                {
                    MobileNo = patient.Mobile,
                    PatientID = patient.ID,
                    DeviceID = App.DeviceId,
                    TokenNumber = token,
                    Platform = Device.RuntimePlatform,
                    IsLogin = isLogin
                };
                // The reply body is read as a JSON bool; an error reply throws in the provider and
                // Try turns it into false.
                return await Post<DeviceRegisterationArgument, bool>(path, argument).ConfigureAwait(false);
            });
        }
        #endregion

        #region Login and patients
        public Task<Login> PatientLogin(DeviceRegisterationArgument argument)
        {
            // Post runs inside Try's try block, so both a synchronous throw while building the URL
            // and a faulted request task end as null.
            return Try(() => Post<DeviceRegisterationArgument, Login>("api/patient/login", argument));
        }

        public Task<ReAuthenticate> ReauthennicateOTP(DeviceRegisterationArgument argument, bool isCallOTP)
        {
            // Writes the flag as literal lower-case text; isCallOTP.ToString() would give "True"
            // or "False".
            return Try(() => Post<DeviceRegisterationArgument, ReAuthenticate>($"api/patient/otp?call={(isCallOTP ? "true" : "false")}", argument));
        }

        public Task<PatientInfo> PatientSignup(PatientInfo patient)
        {
            return Try(() => Post<PatientInfo, PatientInfo>("api/patient/signup", patient));
        }

        public Task<bool> RelationShipStatus(PatientInfoArgument argument)
        {
            return Try(() => Post<PatientInfoArgument, bool>("api/patient/relation", argument));
        }

        public Task<PatientMergeRequest> RequestForMerge(PatientMergeRequest request)
        {
            return Try(() => Post<PatientMergeRequest, PatientMergeRequest>("api/patient/merge", request));
        }

        public Task<Models.Report.Patient> PatientReports(PatientInfoArgument argument)
        {
            return Try(() => Post<PatientInfoArgument, Models.Report.Patient>("api/patient/reports", argument));
        }

        public Task<PatientHealthTrack> GetPatientHealth(string patientIdOrMobile, string healthType)
        {
            // Both values are escaped, and a null patientIdOrMobile is sent as an empty patient
            // parameter rather than throwing.
            return Try(() => Get<PatientHealthTrack>($"api/patient/health?patient={Query(patientIdOrMobile)}&type={Query(healthType)}"));
        }

        public Task<BlueCard> GetBlueCardDetails(DeviceRegisterationArgument argument)
        {
            return Try(() => Post<DeviceRegisterationArgument, BlueCard>("api/card", argument));
        }
        #endregion

        #region Catalogue
        public Task<List<Promo>> GetPromos()
        {
            return Try(() => Get<List<Promo>>("api/promos"));
        }

        public Task<List<Test>> GetStandardTestsRate(string arg1 = "", string arg2 = "")
        {
            return Try(() => Get<List<Test>>("api/tests"));
        }

        public Task<List<Models.Location.Location>> GetLocations()
        {
            return Try(() => Get<List<Models.Location.Location>>("api/locations"));
        }
        #endregion

        #region Orders and requests
        public Task<List<TimeSlots>> GetTimeSlots(double latitude, double longitude, string date)
        {
            // With Number, 24.8607 goes out as "24.8607" even under a culture that writes
            // "24,8607"; the date's dashes are unreserved and pass through Query unchanged.
            return Try(() => Get<List<TimeSlots>>($"api/orders/timeslots?lat={Number(latitude)}&lng={Number(longitude)}&date={Query(date)}"));
        }

        public Task<List<PatientFleetAddress>> GetPatientAddress(string mobileNo)
        {
            // Escaping turns a leading "+" into "%2B", so the server does not read it as a space.
            return Try(() => Get<List<PatientFleetAddress>>($"api/orders/addresses?mobile={Query(mobileNo)}"));
        }

        public Task<OrderResponse> ExternalOrder(OrderArgument argument)
        {
            return Try(() => Post<OrderArgument, OrderResponse>("api/orders", argument));
        }

        /// <summary>
        /// Null for an unknown order (the server answers 404).
        /// </summary>
        public Task<Models.Order.TrackOrder> GetOrderStatus(string requestId)
        {
            // requestId is escaped into a path segment, so a "/" inside it becomes "%2F" and
            // cannot reach another route; a 404 throws in the provider and ends as null.
            return Try(() => Get<Models.Order.TrackOrder>($"api/orders/{Query(requestId)}"));
        }

        public Task<bool> RequestService(EmailArgument argument)
        {
            // False covers both a server answer of false and a failed call; callers cannot tell
            // them apart.
            return Try(() => Post<EmailArgument, bool>("api/requests/service", argument));
        }

        public Task<bool> TestRequest(TestRequestArgument argument)
        {
            return Try(() => Post<TestRequestArgument, bool>("api/requests/test", argument));
        }

        public Task<PatientTravelRequest> RequestForTravel(PatientTravelRequest request)
        {
            return Try(() => Post<PatientTravelRequest, PatientTravelRequest>("api/requests/travel", request));
        }
        #endregion

        #region Places
        /// <summary>
        /// Never null: a failed search gives an empty list of suggestions.
        /// </summary>
        public async Task<GooglePlaceAutoCompleteResult> GetPlaces(string text)
        {
            // The first fallback covers a failed call: it gives a result with Status null and,
            // after the next line, zero predictions.
            var result = await Try(() => Get<GooglePlaceAutoCompleteResult>($"api/maps/autocomplete?input={Query(text)}")).ConfigureAwait(false)
                ?? new GooglePlaceAutoCompleteResult();
            // The second fallback covers a reply that arrived without a predictions key.
            result.AutoCompletePlaces = result.AutoCompletePlaces ?? new List<GooglePlaceAutoCompletePrediction>();
            return result;
        }

        public Task<GooglePlace> GetPlaceDetails(string placeId)
        {
            return Try(async () =>
            {
                // Read as a raw JObject so the status can be checked before any mapping.
                var reply = await Get<JObject>($"api/maps/details?place_id={Query(placeId)}").ConfigureAwait(false);
                // A null reply gives null through ?.; a status other than "OK" gives null; an "OK"
                // reply whose result is missing or not an object passes null to GooglePlace,
                // giving Name null and both coordinates 0.
                return (string)reply?["status"] == "OK" ? new GooglePlace(reply["result"] as JObject) : null;
            });
        }

        public Task<GeoCoding> GetPlaceMarkByLatlng(double latitude, double longitude)
        {
            // The two numbers are joined by a literal, unescaped comma; 24.86 and 67.01 give
            // latlng=24.86,67.01, and a negative value keeps its leading minus.
            return Try(() => Get<GeoCoding>($"api/maps/geocode?latlng={Number(latitude)},{Number(longitude)}"));
        }
        #endregion

        /// <summary>
        /// Get and Post only prefix the base URL; status checks and JSON parsing happen in the
        /// provider.
        /// </summary>
        private Task<T> Get<T>(string path)
        {
            return _requestProvider.GetAsync<T>(Url(path));
        }

        private Task<TResult> Post<TRequest, TResult>(string path, TRequest data)
        {
            return _requestProvider.PostAsync<TRequest, TResult>(Url(path), data);
        }

        private static string Url(string path)
        {
            // TrimEnd removes any trailing slashes, so exactly one "/" joins base and path whether
            // or not BackendUrl ends with one; a null BackendUrl throws here, inside Try.
            return App.BackendUrl.TrimEnd('/') + "/" + path;
        }

        private static string Query(string value)
        {
            // Null becomes an empty value instead of throwing; EscapeDataString turns a space into
            // %20 and "&" into %26, so a value cannot split into extra parameters.
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private static string Number(double value)
        {
            // "R" keeps enough digits to parse back to the same double, and InvariantCulture
            // forces "." as the decimal separator.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static async Task<T> Try<T>(Func<Task<T>> call)
        {
            try
            {
                // The await sits inside try, so synchronous throws from call() and faults of its
                // task are both caught; ConfigureAwait(false) keeps the continuation off the UI
                // context that start-up blocks.
                return await call().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Only the exception's type name and message are logged, and Debug.WriteLine
                // output exists only in DEBUG builds.
                Debug.WriteLine($"WebServices: {ex.GetType().Name}: {ex.Message}");
                // default(T) is null for model and list results and false for bool results.
                return default(T);
            }
        }
    }
}
