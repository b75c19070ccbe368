using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IPatient.Models.Arguments;
using IPatient.Models.Patient;
using IPatient.Services.Web;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// The web layer against the replacement backend: the rules the app's jobs rest on.
    /// </summary>
    [Collection("App")]
    public class WebServicesTests : IClassFixture<BackendFixture>
    {
        private const string FamilyMobile = "03001234567";
        private readonly BackendFixture _backend;
        private readonly WebServices _web = new WebServices(new RequestProvider());

        public WebServicesTests(BackendFixture backend)
        {
            _backend = backend;
            App.BackendUrl = backend.Url;
        }

        [Fact]
        public async Task LoginOfRegisteredNumberGivesItsFamilyAndTheSentOtp()
        {
            var login = await _web.PatientLogin(new DeviceRegisterationArgument { MobileNo = FamilyMobile, IsLogin = false });

            Assert.Equal(new[] { "Ali", "Sana", "Ahmed" }, login.Patients.Select(p => p.FirstName));
            Assert.Equal($"{_backend.Otp(FamilyMobile)}", $"{login.AuthenticationCode - 9999}");
        }

        [Fact]
        public async Task LoginOfUnknownNumberGivesNoPatients()
        {
            var login = await _web.PatientLogin(new DeviceRegisterationArgument { MobileNo = "03009990000", IsLogin = false });

            Assert.NotNull(login.Patients);
            Assert.Empty(login.Patients);
        }

        [Fact]
        public async Task ResendingTheOtpSendsANewCodeThatReplacesTheOld()
        {
            var argument = new DeviceRegisterationArgument { MobileNo = FamilyMobile };
            await _web.PatientLogin(argument);
            int sent = _backend.Store.Messages.Count;

            var reAuth = await _web.ReauthennicateOTP(argument, true);

            Assert.Equal(_backend.Otp(FamilyMobile) + 9999, reAuth.Code);
            Assert.StartsWith($"Call to {FamilyMobile}: your i-Patients OTP is {reAuth.Code - 9999}", _backend.Store.Messages.Last());
            Assert.Equal(sent + 1, _backend.Store.Messages.Count);
        }

        [Fact]
        public async Task SignUpThenLoginFindsTheNewPatient()
        {
            var created = await _web.PatientSignup(new PatientInfo { FirstName = "Hina", LastName = "Shah", FHName = "Asad Shah", Mobile = "03111222333", Sex = 2, DateOfBirth = new DateTime(1990, 1, 2) });
            var login = await _web.PatientLogin(new DeviceRegisterationArgument { MobileNo = "03111222333" });

            Assert.NotNull(created.PatientNumber);
            Assert.InRange(created.ID, 1, int.MaxValue);
            var patient = Assert.Single(login.Patients);
            Assert.Equal((created.ID, created.PatientNumber, "Self"), (patient.ID, patient.PatientNumber, patient.RelationDescription));
        }

        [Fact]
        public async Task AnOrdersUuidGivesItsStatusAndItsNewAddressIsSaved()
        {
            var date = DateTime.Today.AddDays(1);
            var slot = (await _web.GetTimeSlots(31.5, 74.35, date.ToString("MM-dd-yyyy"))).OrderBy(t => t.Time).First();
            var order = await _web.ExternalOrder(new OrderArgument
            {
                Order = new Order
                {
                    Date = date.ToString("yyyy-MM-dd"),
                    NexusPatient = new NexusPatient { NexusId = 1002, FirstName = "Sana", LastName = "Ali", Sex = 2, MaritalStatus = 2, Phone = FamilyMobile, Mobile = "" },
                    NexusCustomerAddress = new NexusCustomerAddress { Address = "House 7, DHA Phase 5, Lahore", Latitude = 31.4631, Longitude = 74.41, NexusId = 1002 },
                    TestCodes = new List<int> { 1001, 1004 },
                    TimeSlot = slot.Id
                }
            });

            var status = await _web.GetOrderStatus(order.Uuid);
            var addresses = await _web.GetPatientAddress(FamilyMobile);

            Assert.Equal(date.Add(TimeSpan.Parse(slot.Time)), order.Pickup);
            Assert.False(string.IsNullOrEmpty(order.Number));
            Assert.Equal(("scheduled", "Sana", "House 7, DHA Phase 5, Lahore"), (status.State, status.Patient.FirstName, status.CustomerAddress.Address));
            Assert.Null(status.AssignedRider);
            Assert.Contains(addresses, a => a.Address == "House 7, DHA Phase 5, Lahore" && a.Id == status.CustomerAddress.Id);
            Assert.Null(await _web.GetOrderStatus(Guid.NewGuid().ToString()));
        }

        [Fact]
        public async Task APatientsReportLinksGiveAPdf()
        {
            var report = await _web.PatientReports(new PatientInfoArgument { ID = 1001 });

            var ready = report.Cases.Single(c => !string.IsNullOrEmpty(c.URL));
            Assert.Equal("Ali", report.FirstName);
            Assert.All(report.Cases, c => Assert.NotEmpty(c.CaseDetails));
            using (var client = new HttpClient())
            {
                var pdf = await client.GetByteArrayAsync(ready.URL);
                Assert.StartsWith("%PDF-", Encoding.ASCII.GetString(pdf, 0, 5));
                Assert.Contains(ready.CaseNumber, Encoding.ASCII.GetString(pdf));
            }
        }

        [Fact]
        public async Task PlacesSearchThenDetailsGivesThePlaceOnTheMap()
        {
            var result = await _web.GetPlaces("liberty");
            var prediction = Assert.Single(result.AutoCompletePlaces);
            var place = await _web.GetPlaceDetails(prediction.PlaceId);

            Assert.Equal("Liberty Market", prediction.StructuredFormatting.MainText);
            Assert.Equal(("Liberty Market", 31.5108, 74.3441), (place.Name, place.Latitude, place.Longitude));
        }

        [Fact]
        public async Task WithTheBackendUnreachableEveryCallGivesWhatItsCallerExpects()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            App.BackendUrl = $"http://127.0.0.1:{closedPort}/";

            var places = await _web.GetPlaces("liberty");

            Assert.NotNull(places.AutoCompletePlaces);
            Assert.Empty(places.AutoCompletePlaces);
            Assert.Null(await _web.GetPlaceDetails("lhr-liberty"));
            Assert.Null(await _web.GetTimeSlots(31.5, 74.35, DateTime.Today.AddDays(1).ToString("MM-dd-yyyy")));
            Assert.Null(await _web.GetOrderStatus(Guid.NewGuid().ToString()));
            Assert.Null(await _web.GetAppInfoDetails());
            Assert.False(await _web.RegisterDevice());
            Assert.False(await _web.RemoveDevice());
            Assert.Null(await _web.PatientLogin(new DeviceRegisterationArgument { MobileNo = FamilyMobile }));
        }
    }
}
