/*
 * Drives the app's home-service request pages through the Phone and Screen helpers against a
 * per-class backend fixture, and checks tile routing, form input, submission results and error
 * prompts. Most tests start with Phone.Book or Phone.SignIn, then use PickDate, PickOnMap and
 * Submit, which each wait on the view model or the screen before the test asserts. Assertions
 * compare the view model, the texts on screen and the orders or service requests that reached the
 * fixture's store. The constructor sets the GPS environment variable for each test, and Dispose
 * clears it along with the media and network variables that tests set.
 */
using System;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using FormsPlatform;
using IPatient.Host;
using IPatient.Services.BO;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Xamarin.Forms.GoogleMaps;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// Home services: Book Home Sampling and the Others items, from the Home tab through the
    /// request page (member, tests, address, map, date and slot, prescription) to the submission.
    /// </summary>
    [Collection("App")]
    public class HomeServiceTests : IClassFixture<BackendFixture>, IDisposable
    {
        /// <summary>
        /// Phone.Book signs in this same number on its own, so tests that call Phone.SignIn
        /// directly reach the same family.
        /// </summary>
        const string Mobile = "03001234567";
        /// <summary>
        /// Read once when the class loads, so every test and every pickup-time assertion use the
        /// same day, and the expected pickup is Tomorrow plus the chosen slot's hours.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        readonly BackendFixture _backend;

        /// <summary>
        /// xUnit builds a new instance for each test, so the GPS fix is set again before every test
        /// and a test that turned GPS off cannot affect the next one.
        /// </summary>
        public HomeServiceTests(BackendFixture backend)
        {
            _backend = backend;
            // The phone's GPS fix, nearest to MM Alam Road, Lahore.
            Environment.SetEnvironmentVariable("IPATIENT_GPS", "31.5204,74.3587");
        }

        public void Dispose()
        {
            // All three variables are cleared after every test, so a test that set a media file or
            // switched off GPS or the network leaves nothing behind.
            Environment.SetEnvironmentVariable("IPATIENT_GPS", null);
            Environment.SetEnvironmentVariable("IPATIENT_MEDIA_FILE", null);
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
            // A result prompt left open would cover the next test class's first screen.
            Phone.ClosePopups();
        }

        /// <summary>
        /// Sets the date in the date field, whatever it shows, and waits for that day's slots.
        /// </summary>
        static void PickDate(HomeServiceRequestViewModel vm, DateTime day)
        {
            // Single throws unless the page has exactly one date picker.
            var field = Screen.Elements(Screen.Current).OfType<Xamarin.Forms.DatePicker>().Single();
            // The wait below compares references, so it passes only once the view model assigns a
            // new slot collection, not when the old one is edited in place.
            var before = vm.TimeSlots;
            // The picker is found by the text it currently shows, so this works whatever date it
            // holds; the new day is entered as yyyy-MM-dd.
            Screen.Pick(Screen.TextOf(field), day.ToString("yyyy-MM-dd"));
            // Also waits for the loading indicator to go, so the slot request has finished before
            // the caller reads TimeSlots.
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading && vm.TimeSlots != before), "no slots came");
        }

        /// <summary>
        /// Opens the map and waits until it has looked up the GPS fix's address.
        /// </summary>
        static Map PickOnMap(HomeServiceRequestViewModel vm)
        {
            Screen.Tap("Pick on Map");
            // MapAt returns only once both the pin label and the search entry show the looked-up
            // name, so a later search is not overwritten by that lookup.
            var map = Phone.MapAt("MM Alam Road, Gulberg II, Lahore, Pakistan");
            Assert.True(Phone.WaitFor(() => !vm.AutoCompleteResultsVisible), "the map did not open at the GPS fix");
            return map;
        }

        /// <summary>
        /// Returns every text on the result prompt joined by spaces, so callers can check a phrase
        /// with Assert.Contains on one string.
        /// </summary>
        static string Submit()
        {
            Screen.Tap("Submit");
            // Fails after WaitFor's default of ten seconds if no PromptMessage page appears.
            Assert.True(Phone.WaitFor(() => Screen.Current is PromptMessage), "Submit showed nothing");
            return string.Join(" ", Phone.Texts());
        }

        [Fact]
        public void EachServiceOpensItsOwnPageForSignedInUsers()
        {
            Phone.SignIn(_backend, Mobile);
            // Each pair is a tile label and the page title that tile must open.
            foreach (var (tile, title) in new[] { ("Book", "Home Sample Collection"), ("Medicine", "Medicine Delivery"), ("Radiology", "Radiology"),
                ("Appointment", "Appointment For Doctor"), ("Home Care", "Home Care"), ("Ambulance", "Ambulance") })
            {
                Phone.Open(tile);
                Assert.Equal(title, Screen.Current.Title);
                // Only the Book page offers Include Tests, so the expected value is true for that
                // tile and false for every other one.
                Assert.Equal(tile == "Book", Phone.Texts().Contains("Include Tests"));
                Screen.Back();
            }
        }

        [Fact]
        public void TheFormTakesTestsAddressesAMapPickADateAndSlotAndAPrescription()
        {
            var vm = Phone.Book(_backend, "Sana");

            Screen.Tap("Include Tests");
            // A search with no match is reported as a toast rather than as an empty list.
            Screen.Type("Search Tests", "xyz");
            Assert.Contains("No test found with the name 'xyz'", UserDialogs.Toasts);
            // After typing, the search field is found by the text it now holds rather than by its
            // placeholder.
            Screen.Type("xyz", "sugar");
            Screen.Tap("Blood Sugar Fasting");
            Screen.Tap("Blood Sugar Random");
            Screen.Tap("Close");
            // Removing one row leaves only the random-sugar test, which shows that the fasting
            // test, the first one added, was removed.
            Screen.Tap("delete.png");
            Assert.Equal(new[] { "Blood Sugar Random" }, vm.TestToRequest.Select(t => t.Name));

            Screen.Tap("Saved Addresses");
            Screen.Tap("Flat 4, Block C, Model Town, Lahore");
            Screen.Tap("Close");
            // A picked saved address is shown on the form with the "Saved address: " prefix.
            Assert.Contains("Saved address: Flat 4, Block C, Model Town, Lahore", Phone.Texts());

            var map = PickOnMap(vm);
            // The map set the search entry to the looked-up name, so that name is what the entry
            // is found by.
            Screen.Type("MM Alam Road", "Liberty");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Gulberg III, Lahore, Pakistan")), "no place suggestions");
            Screen.Tap("Liberty Market");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Liberty Market, Gulberg III, Lahore, Pakistan")));
            // Choosing a suggestion moves the single pin to that place, and its latitude is
            // compared exactly.
            Assert.Equal(31.5108, map.Pins.Single().Position.Latitude);
            // Moving the camera from code starts a new reverse lookup of the region's centre,
            // which the next line waits for.
            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(31.4676, 74.2660), Distance.FromKilometers(1)));
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Emporium Mall, Johar Town, Lahore, Pakistan")), "the camera move was not looked up");
            Screen.Tap("Confirm Address");
            // Confirm Address does its work behind the loading indicator, so the form is read only
            // after the indicator goes.
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading));
            Assert.Contains("Emporium Mall, Johar Town, Lahore, Pakistan", Phone.Texts());

            PickDate(vm, Tomorrow);
            // The fixture returns 13 slots for tomorrow, and picking 10:00 selects the slot whose
            // Id is 4.
            Assert.Equal(13, vm.TimeSlots.Count);
            Screen.Pick("Select time slot", "10:00");
            Assert.Equal(4, vm.SelectedTimeSlot.Id);

            var photo = Path.Combine(Phone.DataFolder, "prescription.jpg");
            // Three known bytes, so the attachment can be compared byte for byte below.
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
            // Both Take Photo and Choose Photo take their file from this variable.
            Environment.SetEnvironmentVariable("IPATIENT_MEDIA_FILE", photo);
            Screen.Tap("Take Photo");
            // The attachment is shown under a generated name starting SampleCollection and ending
            // .png, not under the source file's .jpg name.
            Assert.True(Phone.WaitFor(() => Phone.Texts().Any(t => t.StartsWith("SampleCollection") && t.EndsWith(".png"))), "the photo was not attached");
            Screen.Tap("Remove");
            Assert.DoesNotContain("Remove", Phone.Texts());
            Screen.Tap("Choose Photo");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Remove")));
            Assert.Equal(new byte[] { 1, 2, 3 }, vm.MailArgument.Attachment);

            // A photo that cannot be read (held by another app) is reported and the attachment kept.
            using (File.Open(photo, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // FileShare.None holds the file exclusively, so the app's read fails while this
                // block is open.
                Screen.Tap("Choose Photo");
                Assert.True(Phone.WaitFor(() => HeadlessPlatform.Alerts.LastOrDefault()?.Title == "Alert"), "the unreadable photo was not reported");
            }
            // The failed pick leaves the earlier attachment's bytes in place.
            Assert.Equal(new byte[] { 1, 2, 3 }, vm.MailArgument.Attachment);
        }

        [Fact]
        public void SubmittingSendsTheOrderOrTheRequestAndShowsTheResult()
        {
            var vm = Phone.Book(_backend, "Sana");
            Screen.Tap("Include Tests");
            Screen.Type("Search Tests", "HbA1c");
            // Taps the second element showing HbA1c; the first is the text typed into the search
            // field.
            Screen.Tap("HbA1c", 2);
            Screen.Tap("Close");
            Screen.Tap("Saved Addresses");
            Screen.Tap("Flat 4, Block C, Model Town, Lahore");
            Screen.Tap("Close");
            PickDate(vm, Tomorrow);
            Screen.Pick("Select time slot", "10:00");

            var shown = Submit();

            var order = _backend.Store.Orders.Last();
            // A tuple compares the patient ID, the saved address Id, the test codes joined by
            // commas and the pickup, which is tomorrow at the 10:00 slot.
            Assert.Equal((1002L, 2, "1003", Tomorrow.AddHours(10)), (order.Patient.ID, order.Address.Id, string.Join(",", order.TestCodes), order.Pickup));
            Assert.Contains($"Your visit number is {order.Number}", shown);
            Assert.Contains($"scheduled for {Tomorrow.AddHours(10):f} at Flat 4, Block C, Model Town, Lahore", shown);
            // The submitted order is also stored on the phone as a request whose RequestID is the
            // order's Uuid.
            var stored = ViewModelLocator.Resolve<IRequestService>().GetAllRequest().Result;
            Assert.Contains(stored, r => r.RequestID == order.Uuid && r.PatientName == "Sana Ali");
            Screen.Tap("Ok");

            // Medicine goes through the service-request path, so its result appears in
            // ServiceRequests rather than in Orders.
            Phone.Open("Medicine");
            Screen.Pick("Select patient", "Ahmed");
            shown = Submit();

            var request = _backend.Store.ServiceRequests.Last();
            // String interpolation turns a missing JSON node into an empty string, so an absent
            // field fails the comparison instead of throwing. With no address picked, the request
            // carries the name looked up for the GPS fix.
            Assert.Equal(("2", "Ahmed", "MM Alam Road, Gulberg II, Lahore, Pakistan"), ($"{request["Template"]}", $"{request["PatienName"]}", $"{request["Address"]}"));
            Assert.Contains("Your request for Medicine Delivery service is recieved.", shown);
        }
        [Fact]
        public void MissingRequiredInputShowsThePagesOwnPrompt()
        {
            var vm = Phone.Book(_backend);
            // Counted before submitting, so the last line can show that no rejected submit created
            // an order.
            var orders = _backend.Store.Orders.Count;

            // The first submit has no patient picked at all.
            Assert.Contains("please fill all required fields", Submit());
            Screen.Tap("Ok");
            Screen.Pick("Select patient", "Ali");
            // A past day returns no slots, and the next line checks that the list is empty.
            PickDate(vm, DateTime.Today.AddDays(-1));
            Assert.Empty(vm.TimeSlots);
            Assert.Contains("please select time slot.", Submit());
            Screen.Tap("Ok");
            PickDate(vm, Tomorrow);
            // A day with slots but none picked still gives the slot prompt.
            Assert.Contains("please select time slot.", Submit());

            // The request page stays on top of the navigation stack after every rejected submit.
            Assert.IsType<HomeServiceRequestView>(((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage);
            Assert.Equal(orders, _backend.Store.Orders.Count);
        }

        [Fact]
        public void OpenedWhileTheServerIsUnreachableTheOrderStillAsksForATimeSlot()
        {
            Phone.SignIn(_backend, Mobile);
            // Unreachable points App.BackendUrl at a closed loopback port, so every request the
            // page makes while loading fails.
            Phone.Unreachable();
            try
            {
                Screen.Tab("Home");
                Screen.Tap("Book");
                // MailArgument being set shows the page finished loading even though its requests
                // failed.
                Assert.True(Phone.WaitFor(() => Screen.Current.BindingContext is HomeServiceRequestViewModel vm && vm.MailArgument != null && !vm.IsBusy && !UserDialogs.IsLoading));
            }
            finally
            {
                // Restored in finally so that a failed wait does not leave later tests pointed at
                // the dead port.
                App.BackendUrl = _backend.Url;
            }
            Screen.Pick("Select patient", "Ali");
            var orders = _backend.Store.Orders.Count;

            // The slot list never loaded, so submitting stops at the slot prompt and sends
            // nothing.
            Assert.Contains("please select time slot.", Submit());
            Assert.Equal(orders, _backend.Store.Orders.Count);
        }

        [Fact]
        public void WithoutLocationServiceOrNetworkTheServiceStopsWithItsMessage()
        {
            Phone.SignIn(_backend, Mobile);
            // With GPS set to off, the service tile shows an alert and the app stays on the Home
            // view.
            Environment.SetEnvironmentVariable("IPATIENT_GPS", "off");
            Screen.Tab("Home");
            Screen.Tap("Radiology");
            Assert.Equal("Please make sure device location service is enabled.", HeadlessPlatform.Alerts.Last().Message);
            Assert.IsType<UpdatedHomeView>(Screen.Current);

            Environment.SetEnvironmentVariable("IPATIENT_GPS", "31.5204,74.3587");
            Phone.Open("Radiology");
            Screen.Pick("Select patient", "Ali");
            var requests = _backend.Store.ServiceRequests.Count;
            // Set after the page has opened, so only the submit finds no network; Dispose clears
            // the variable.
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", "none");
            Assert.Contains("Please make sure you are connected to internet.", Submit());
            Assert.Equal(requests, _backend.Store.ServiceRequests.Count);
        }

        [Fact]
        public void WithoutASavedAddressTheOrderCarriesTheMapAddressAndItsPosition()
        {
            var vm = Phone.Book(_backend, "Ali");
            // Picks a saved address, then opens the list again and closes it without a pick before
            // using the map; the order below carries the map's address.
            Screen.Tap("Saved Addresses");
            Screen.Tap("House 12, Street 5, Gulberg III, Lahore");
            Screen.Tap("Close");
            Screen.Tap("Saved Addresses");
            Screen.Tap("Close");
            PickOnMap(vm).MoveToRegion(MapSpan.FromCenterAndRadius(new Position(31.4676, 74.2660), Distance.FromKilometers(1)));
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Emporium Mall, Johar Town, Lahore, Pakistan")));
            Screen.Tap("Confirm Address");
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading));
            PickDate(vm, Tomorrow);
            Screen.Pick("Select time slot", "07:00");

            Assert.Contains("at Emporium Mall, Johar Town, Lahore, Pakistan.", Submit());

            var address = _backend.Store.Orders.Last().Address;
            // The stored position is the camera centre set above, and 74.2660 and 74.266 are the
            // same double.
            Assert.Equal(("Emporium Mall, Johar Town, Lahore, Pakistan", 31.4676, 74.266), (address.Address, address.Latitude, address.Longitude));
        }

        [Fact]
        public void TestSearchStartsAtThreeLettersAndAddsEachTestOnce()
        {
            var vm = Phone.Book(_backend);
            Screen.Tap("Include Tests");
            Screen.Type("Search Tests", "Lipid");
            // The two letters replace the earlier text, and the list still holds the earlier
            // result, so no search ran for fewer than three letters.
            Screen.Type("Lipid", "Se");
            Assert.Equal(new[] { "Lipid Profile" }, vm.TestList.Select(t => t.Name));
            Screen.Tap("Lipid Profile");
            // A second tap on the same test does not add it again.
            Screen.Tap("Lipid Profile");
            Assert.Single(vm.TestToRequest);
        }
    }
}
