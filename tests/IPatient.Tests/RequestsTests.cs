/*
 * End-to-end tests drive the app's Home tiles on a headless phone against a shared backend
 * fixture, covering the requests list and its tracking detail, the health card and wallet, travel
 * registration and the signed-out alerts. Each test begins with SignIn or Phone.Launch; SignIn
 * also empties the phone's local request table, so only requests stored by Keep in that test are
 * listed. Orders are added straight into the fixture's store, and travel submissions are read back
 * from it to check what the app sent. Tests in the "App" collection run one at a time, since
 * Screen, Phone and the platform alerts are reached through static members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FormsPlatform;
using IPatient.Host;
using IPatient.Models;
using IPatient.Models.Enums;
using IPatient.Services.BO;
using IPatient.Services.DataBase;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Syncfusion.XForms.ProgressBar;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// My requests and their tracking, the blue card and travel registration, from the Home page.
    /// </summary>
    [Collection("App")]
    public class RequestsTests : IClassFixture<BackendFixture>
    {
        private const string FamilyMobile = "03001234567";
        private const string KhanMobile = "03217654321";
        /// <summary>
        /// Shared by every test in the class, so store lists such as Orders and TravelRequests keep
        /// growing across tests; checks use the last entry or a count taken beforehand, never a
        /// fixed total.
        /// </summary>
        private readonly BackendFixture _backend;

        public RequestsTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void DetailShowsThePatientAddressStepReachedAndRiderAndOneTheServerLacksOpensNothing()
        {
            SignIn(FamilyMobile);
            var order = Order("assigned");
            Keep(order.Uuid, "Sana Ali", FamilyMobile);
            Keep(Guid.NewGuid().ToString(), "Ahmed Ali", FamilyMobile);

            // The list is newest first, so Detail 1 is the request kept with a random id, which
            // the server has no order for; the tracking view must not appear within 1.5 s, and
            // only then is Detail 2, the real order, opened.
            OpenDetail(1);
            Assert.False(Phone.WaitFor(() => Screen.Current is RequestTrackingView, 1500), "an unknown order opened");
            Screen.Tap("Detail", 2);

            Phone.Shows("Sana", FamilyMobile, order.Address.Address, "assigned", "Rider", order.Rider.FirstName, order.Rider.Phone);
            // In state "assigned" exactly one step is marked completed, and its text must read
            // "Assigned".
            Assert.Equal("Assigned", ReachedStep());
        }

        [Fact]
        public void HealthCardsShowTheCardOfTheSignedInMobileAndTheWalletOfOneWithoutACardZeros()
        {
            SignIn(FamilyMobile);
            Screen.Tap("Health Cards");
            Phone.Shows("4000123412341234", "06/2027", "950");

            // Signing in again switches accounts; the second mobile's wallet is expected to show
            // zeroed number and code, with the current month and year as the expiry.
            SignIn(KhanMobile);
            Screen.Tab("Account");
            Screen.Tap("My Wallet");

            // Texts are read only after the loading dialog closes, so the placeholders seen are
            // not those shown while the wallet is still fetching.
            Assert.True(Phone.WaitFor(() => Screen.Current is BlueCardView && !Acr.UserDialogs.UserDialogs.IsLoading), "the wallet did not open");
            Phone.Shows("0000000000000000", "000000", DateTime.Now.ToString("MM/yyyy"));
        }

        [Fact]
        public void TravelRegistrationIsSentAndItsNumberShown()
        {
            SignIn(FamilyMobile);
            Screen.Tap("Travel");
            Assert.True(Phone.WaitFor(() => Screen.Current is TravelRequestView), "travel registration did not open");

            FillTravel("PNR77");
            Screen.Tap("Submit");

            Assert.True(Phone.WaitFor(() => Screen.Current is PromptMessage), "no answer was shown");
            // Last() is the request just submitted, because the store keeps every earlier test's
            // submissions before it.
            var sent = _backend.Store.TravelRequests.Last();
            // The trailing space keeps a short id from matching a longer one: with id 1, the text
            // "number is 12 " would not pass.
            Assert.Contains($"Your registration number is {sent["Id"]} ", string.Join(" ", Phone.Texts()));
            // VaccinationStatus is not typed by FillTravel, so the expected value is the one the
            // form sends as it stands.
            Assert.Equal(("1003", "AB1234567", "PNR77", "PK-785", "United Kingdom", "Vaccinated"),
                ($"{sent["PatientId"]}", $"{sent["PassportNumber"]}", $"{sent["ReferenceNumber"]}", $"{sent["FlightNumber"]}", $"{sent["CountryName"]}", $"{sent["VaccinationStatus"]}"));
        }

        [Fact]
        public void SignedOutTheTilesAskToLogIn()
        {
            Phone.Launch(_backend);

            Screen.Tap("Track Order");
            Screen.Tap("Health Cards");
            Screen.Tap("Travel");

            // Health Cards and Travel share one message, and the alerts are kept in tap order,
            // giving three entries.
            Assert.True(Phone.WaitFor(() => HeadlessPlatform.Alerts.Count == 3));
            Assert.Equal(new[] { "Please login to view your requests.", "Please login to get your blue card details", "Please login to get your blue card details" },
                HeadlessPlatform.Alerts.Select(a => a.Message));
            Assert.IsType<UpdatedHomeView>(Screen.Current);
        }

        [Fact]
        public void MyRequestsListsOnlyTheSignedInMobilesRequestsOnceEachNewestFirstAndNoneSaysSo()
        {
            SignIn(KhanMobile);
            // A request stored for the other mobile must be filtered out, so this first visit
            // shows the empty-list message.
            Keep("ali", "Ali Raza", FamilyMobile);

            Screen.Tap("Track Order");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("No request to display.")), "another mobile's request showed");
            Screen.Back();
            // The same id is kept twice to check it is listed once, and the later RequestDate from
            // Keep makes the next request the newest.
            Keep("fatima", "Fatima Khan", KhanMobile);
            Keep("fatima", "Fatima Khan", KhanMobile);
            Keep("imran", "Imran Khan", KhanMobile);
            Screen.Tap("Track Order");

            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Fatima Khan")), "the request did not show");
            var texts = Phone.Texts();
            Assert.Single(texts, "Fatima Khan");
            Assert.True(texts.IndexOf("Imran Khan") < texts.IndexOf("Fatima Khan"), "the newest request is not first");
            Assert.DoesNotContain("Ali Raza", texts);
        }

        [Fact]
        public void TravelWithoutThePnrOrOfflineIsRefusedAndNothingSent()
        {
            SignIn(FamilyMobile);
            Screen.Tap("Travel");
            Assert.True(Phone.WaitFor(() => Screen.Current is TravelRequestView), "travel registration did not open");
            // Counted before submitting, so the final check proves neither refused submit added a
            // record, whatever earlier tests sent.
            int sent = _backend.Store.TravelRequests.Count;

            // A PNR of a single space must count as missing.
            FillTravel(" ");
            Screen.Tap("Submit");

            Assert.True(Phone.WaitFor(() => Screen.Current is PromptMessage), "no answer was shown");
            Assert.Contains("please fill all required fields", Phone.Texts());
            Phone.ClosePopups();
            // With the PNR filled in, the network is the only thing left for the next submit to
            // fail on.
            Screen.Type("Booking Ref/PNR*", "PNR78");
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", "none");
            try
            {
                Screen.Tap("Submit");
                Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Please make sure you are connected to Internet.") && !Acr.UserDialogs.UserDialogs.IsLoading), "the loading stayed up");
            }
            finally
            {
                // Reset in finally so later tests have a network even when the assertion above
                // fails.
                Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
            }
            Assert.Equal(sent, _backend.Store.TravelRequests.Count);
        }

        /// <summary>
        /// Signs in with no requests stored on the phone, and goes back to Home.
        /// </summary>
        private void SignIn(string mobile)
        {
            Phone.SignIn(_backend, mobile);
            // Blocks until the delete finishes, so the list the test opens next cannot show
            // requests left by another test.
            DbClient.GetConnection().DeleteAllAsync<RequestTable>().Wait();
            Screen.Tab("Home");
        }

        /// <summary>
        /// Stores a request as the order flow does after the server took the order.
        /// </summary>
        private static void Keep(string id, string name, string mobile)
        {
            // RequestDate is taken at call time, so each Keep call makes a request at least as new
            // as the one before it.
            ViewModelLocator.Resolve<IRequestService>().AddRequest(new Request { RequestID = id, PatientName = name, PatientMobile = mobile, RequestDate = DateTime.Now, Type = RequestType.Case }).Wait();
        }

        /// <summary>
        /// An order for Sana at her family's first saved address, in a fleet state, with the first
        /// rider once one is assigned.
        /// </summary>
        private Backend.Order Order(string state)
        {
            var store = _backend.Store;
            // Holding the lock keeps reading Count for the new Id and adding the order together,
            // so two orders made at once cannot share an Id.
            lock (store)
            {
                var patient = store.FindPatient(1002);
                var order = new Backend.Order
                {
                    Id = store.Orders.Count + 1,
                    Uuid = Guid.NewGuid().ToString(),
                    State = state,
                    Patient = patient,
                    Address = store.Addresses.First(a => a.Mobile == patient.Mobile),
                    TestCodes = new List<int>(),
                    Rider = state == "scheduled" ? null : store.Riders[0]
                };
                store.Orders.Add(order);
                return order;
            }
        }

        private static void OpenDetail(int nth)
        {
            Screen.Tap("Track Order");
            // Waits until at least nth Detail buttons are shown, so the tap below finds a rendered
            // row.
            Assert.True(Phone.WaitFor(() => Phone.Texts().Count(t => t == "Detail") >= nth), "the requests did not show");
            Screen.Tap("Detail", nth);
        }

        private static string ReachedStep()
        {
            // Single fails the test if no step or more than one step is marked completed.
            return Screen.Elements(Screen.Current).OfType<StepView>().Single(s => s.Status == StepStatus.Completed).PrimaryFormattedText.ToString().Trim();
        }

        private static void FillTravel(string pnr)
        {
            Assert.True(Phone.WaitFor(() => { Screen.Pick("Select Traveler", "Ahmed"); return true; }), "the family did not show");
            Screen.Type("Enter Passport number", "AB1234567");
            Screen.Type("Enter Ref/PNR number", pnr);
            Screen.Type("Enter flight number", "PK-785");
            Screen.Type("Enter country name", "United Kingdom");
        }
    }
}
