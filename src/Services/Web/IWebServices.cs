/*
 * Declares the backend calls in groups: device registration, login and OTP, patient records and
 * reports, catalogue lists, home-sampling orders and their tracking, service requests, and map
 * lookups. Each method is one awaitable call giving a model, a list or a bool. WebServices
 * implements it by sending each call through a request provider and turning any failure into a
 * default value, so a null or false result cannot tell a refusal apart from a broken connection.
 */
using System.Collections.Generic;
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

namespace IPatient.Services.Web
{
    /// <summary>
    /// The lab's server, as the app calls it. No method throws: a failed call gives null, false or
    /// an empty result (GetPlaces never gives null).
    /// </summary>
    public interface IWebServices
    {
        Task<AppInformationDetail> GetAppInfoDetails();
        /// <summary>
        /// Takes no arguments: the implementation finds the user's mobile and the push token
        /// itself, and gives false when either is missing.
        /// </summary>
        Task<bool> RegisterDevice();
        Task<bool> RemoveDevice();

        Task<Login> PatientLogin(DeviceRegisterationArgument argument);
        /// <summary>
        /// isCallOTP picks the OTP delivery mode; WebServices sends it as a lower-case call=true or
        /// call=false query value.
        /// </summary>
        Task<ReAuthenticate> ReauthennicateOTP(DeviceRegisterationArgument argument, bool isCallOTP);
        Task<PatientInfo> PatientSignup(PatientInfo patient);
        Task<bool> RelationShipStatus(PatientInfoArgument argument);
        Task<PatientMergeRequest> RequestForMerge(PatientMergeRequest request);
        Task<Models.Report.Patient> PatientReports(PatientInfoArgument argument);
        Task<PatientHealthTrack> GetPatientHealth(string patientIdOrMobile, string healthType);
        Task<BlueCard> GetBlueCardDetails(DeviceRegisterationArgument argument);

        Task<List<Promo>> GetPromos();
        Task<List<Test>> GetStandardTestsRate(string arg1 = "", string arg2 = "");
        Task<List<Models.Location.Location>> GetLocations();

        /// <summary>
        /// date is "MM-dd-yyyy".
        /// </summary>
        Task<List<TimeSlots>> GetTimeSlots(double latitude, double longitude, string date);
        Task<List<PatientFleetAddress>> GetPatientAddress(string mobileNo);
        /// <summary>
        /// The OrderResponse's Uuid is what GetOrderStatus later takes to track the order.
        /// </summary>
        Task<OrderResponse> ExternalOrder(OrderArgument argument);
        /// <summary>
        /// requestId is the OrderResponse.Uuid of the order.
        /// </summary>
        Task<Models.Order.TrackOrder> GetOrderStatus(string requestId);
        Task<bool> RequestService(EmailArgument argument);
        Task<bool> TestRequest(TestRequestArgument argument);
        Task<PatientTravelRequest> RequestForTravel(PatientTravelRequest request);

        Task<GooglePlaceAutoCompleteResult> GetPlaces(string text);
        /// <summary>
        /// Null both on failure and when the reply's status is anything but "OK".
        /// </summary>
        Task<GooglePlace> GetPlaceDetails(string placeId);
        /// <summary>
        /// Returns the whole reverse-geocoding reply, status included, so the caller must check
        /// status before reading results.
        /// </summary>
        Task<GeoCoding> GetPlaceMarkByLatlng(double latitude, double longitude);
    }
}
