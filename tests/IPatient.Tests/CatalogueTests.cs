/*
 * These tests drive the dashboard, the All Tests search, test detail, the family popup, the cart
 * and checkout against the shared backend. They read its Store to check placed orders and edit it
 * to test catalogue caching. Dispose resets in-memory catalogue state, closes popups and clears
 * the network and GPS overrides, so a following Home() behaves like a new process. It runs in the
 * constructor before each test and again mid-test to simulate a restart. The constructor then sets
 * a GPS fix. The helpers chain screen steps: Home loads the catalogue, AllTests opens the search,
 * AddToCart answers the family popup, OpenCart and PickDate lead into checkout.
 */
using System;
using System.Linq;
using FFImageLoading.Forms;
using FormsPlatform;
using IPatient.Host;
using IPatient.Services.DataBase;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Xamarin.Forms;
using Xunit;
using UserDialogs = Acr.UserDialogs.UserDialogs;

namespace IPatient.Tests
{
    /// <summary>
    /// The dashboard, the test catalogue, the cart and checkout into a home-sampling order.
    /// </summary>
    [Collection("App")]
    public class CatalogueTests : IClassFixture<BackendFixture>, IDisposable
    {
        /// <summary>
        /// Account that Home(true) signs in; its family members appear as "Ali Raza", "Sana Ali"
        /// and "Ahmed Ali" in the popup.
        /// </summary>
        const string Mobile = "03001234567";
        /// <summary>
        /// The cart button is found by its displayed text, which is this entity string.
        /// </summary>
        const string CartGlyph = "&#xf217;";
        readonly BackendFixture _backend;

        public CatalogueTests(BackendFixture backend)
        {
            _backend = backend;
            // xUnit builds a new instance per test, so this clears whatever the previous test
            // left. The GPS fix is set after this call because Dispose removes it.
            Dispose();
            // A fixed "latitude,longitude" fix shared by every test unless one clears it.
            Environment.SetEnvironmentVariable("IPATIENT_GPS", "31.5200,74.3500");
        }

        /// <summary>
        /// A new process: nothing loaded into memory or shown yet, the network up, no GPS fix.
        /// </summary>
        public void Dispose()
        {
            Phone.ClosePopups();
            // Nulling these forces the next Home() to load them again from the local cache or the
            // backend.
            Root.Instance.Tests = null;
            Root.Instance.Locations = null;
            Root.Instance.Promos = null;
            // Setting a variable to null removes it, putting network and location back to their
            // defaults.
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
            Environment.SetEnvironmentVariable("IPATIENT_GPS", null);
        }

        void Home(bool signIn = false)
        {
            // Both calls return a value this helper does not need.
            _ = signIn ? Phone.SignIn(_backend, Mobile) : Phone.Launch(_backend);
            Screen.Tab("Home");
            // Tests stays null until the catalogue has loaded, because Dispose cleared it before.
            Assert.True(Phone.WaitFor(() => Root.Instance.Tests != null), "the catalogue did not load");
        }

        static void AllTests(string search)
        {
            Screen.Tap("All");
            Assert.True(Phone.WaitFor(() => Screen.Current is TestView));
            // The first argument picks the entry by what it shows now: the placeholder here, the
            // last typed text in later calls (e.g. "bl" then "BLOOD").
            Screen.Type("Search", search);
        }

        /// <summary>
        /// Each result row carries one "Detail" button, so counting those counts rows.
        /// </summary>
        static int Rows() => Phone.Texts().Count(t => t == "Detail");

        /// <summary>
        /// Single fails unless exactly one picker has this title.
        /// </summary>
        static int Slots() => Screen.Elements(Screen.Current).OfType<Picker>().Single(p => p.Title == "Select time slot").Items.Count;

        /// <summary>
        /// Sets the checkout's date once the slots asked for before have come, and waits for that
        /// day's 13 slots: before the first slot, today has as many.
        /// </summary>
        static void PickDate(DateTime day)
        {
            var vm = (ViewModels.ConfirmCheckoutViewModel)Screen.Current.BindingContext;
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading && vm.TimeSlots != null), "today's slots did not come");
            // Kept to compare by reference, since today and the new day can both have 13 slots and
            // the count alone cannot show the reload.
            var before = vm.TimeSlots;
            // The date picker is found by its displayed date, the first text containing '/'.
            Screen.Pick(Phone.Texts().First(t => t.Contains('/')), day.ToString("yyyy-MM-dd"));
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading && vm.TimeSlots != before && Slots() == 13), "the day's slots did not come");
        }

        /// <summary>
        /// Switches the given family members (1 = first) in the open family popup and adds.
        /// </summary>
        static void AddToCart(params int[] members)
        {
            Assert.True(Phone.WaitFor(() => Screen.Current is FamilyPopup), "the family popup did not open");
            foreach (var member in members)
            {
                // Toggle takes a 1-based member position, e.g. 3 switches "Ahmed Ali".
                Screen.Toggle(member);
            }
            Screen.Tap("Add to Cart");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Cart updated.")));
            // Dismisses the "Cart updated." message so the screen underneath is current again.
            Screen.Tap("Ok");
        }

        static void OpenCart()
        {
            // The cart button shows the item count, e.g. "2" after two members get one test each.
            Screen.Tap($"{Root.Instance.Cart.Count}");
            Assert.True(Phone.WaitFor(() => Screen.Current is CartView));
        }

        [Fact]
        public void HomeShowsPromosTilesAndOthersAndCachesTheCatalogueAndLabs()
        {
            Home();

            // Exactly three images come from URIs, one per promo.
            Assert.True(Phone.WaitFor(() => Screen.Elements(Screen.Current).OfType<CachedImage>().Count(i => i.Source is UriImageSource) == 3));
            var slide = (UriImageSource)Screen.Elements(Screen.Current).OfType<CachedImage>().First(i => i.Source is UriImageSource).Source;
            // Url always ends in '/', so the backend path appends directly.
            Assert.Equal(_backend.Url + "api/promos/winter-checkup.bmp", slide.Uri.ToString());
            Assert.Superset(new[] { "Quick Services", "Book", "All", "Health Cards", "Track Order", "Others", "Medicine", "Radiology", "Appointment", "Home Care", "Ambulance" }.ToHashSet(), Phone.Texts().ToHashSet());
            var db = DbClient.GetConnection();
            // Polled because the cache is written asynchronously: six location rows and one
            // TestTable row per backend test.
            Assert.True(Phone.WaitFor(() => db.Table<LocationTable>().CountAsync().Result == 6 && db.Table<TestTable>().CountAsync().Result == _backend.Store.Tests.Count));
        }

        [Fact]
        public void CatalogueComesFromTheCacheUntilTheNextDayAndStaleOfflineKeepsIt()
        {
            Home();
            var db = DbClient.GetConnection();
            int i = _backend.Store.Tests.FindIndex(t => t.Name == "Beta hCG");
            // The record with-expression changes only the server's copy; the app's cache still
            // holds 1700.
            _backend.Store.Tests[i] = _backend.Store.Tests[i] with { Rate = 1750 };
            decimal Rate() => Root.Instance.Tests.Single(t => t.Name == "Beta hCG").Rate;

            Dispose();
            Home();
            // Restarting the same day serves the cached 1700, not the server's 1750.
            Assert.Equal(1700, Rate());

            // RefreshDate is stored as ticks; moving it back one day makes the cache stale.
            db.ExecuteAsync("update TestTable set RefreshDate = ?", DateTime.Now.AddDays(-1).Ticks).Wait();
            Dispose();
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", "none");
            Home();
            // Stale but offline, the cached rate is still used.
            Assert.Equal(1700, Rate());

            Dispose();
            Home();
            // Back online, the stale cache is fetched again: the new rate shows and RefreshDate
            // moves to today.
            Assert.Equal(1750, Rate());
            Assert.Equal(DateTime.Today, db.Table<TestTable>().FirstAsync().Result.RefreshDate.Date);
            // Empties the cache so no later test starts from these rows.
            db.DeleteAllAsync<TestTable>().Wait();
        }

        [Fact]
        public void AllTestsFiltersOnThreeOrMoreLettersInAnyCaseAndToastsNoMatch()
        {
            Home();

            AllTests("bl");
            // Two letters do not filter, so every test is listed.
            Assert.Equal(_backend.Store.Tests.Count, Rows());
            Screen.Type("bl", "BLOOD");
            // Upper case still matches, giving four rows.
            Assert.Equal(4, Rows());
            Assert.Contains("Complete Blood Count", Phone.Texts());
            Screen.Type("BLOOD", "xyz");
            Assert.Equal(0, Rows());
            Assert.Equal("No test found with the name 'xyz'", UserDialogs.Toasts.Last());
        }

        [Fact]
        public void TestDetailShowsNameSynonymsGenderFastingRateAndIncludedTests()
        {
            Home();
            AllTests("lipid");

            Screen.Tap("Detail");

            Assert.True(Phone.WaitFor(() => Screen.Current is TestDetailView && Phone.Texts().Contains("2200 PKR")));
            // Skip(3) passes over the screen's opening texts and Length > 1 drops single-character
            // texts, leaving the detail content in order.
            Assert.Equal(new[] { "Lipid Profile", "Cholesterol Profile", "Recommended for: Both", "Do not eat or drink anything (except water) 8-10 hours before test.", "2200 PKR", "Includes 2 Tests", "Serum Cholesterol", "Serum Triglycerides", "Add To Cart" },
                Phone.Texts().Skip(3).Where(t => t.Length > 1));
            Screen.Back();
            Screen.Type("lipid", "Blood Sugar Random");
            Screen.Tap("Detail");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("200 PKR")));
            // A non-fasting test with no components shows neither the fasting line nor an
            // "Includes" count.
            Assert.DoesNotContain("Do not eat or drink anything (except water) 8-10 hours before test.", Phone.Texts());
            Assert.DoesNotContain(Phone.Texts(), t => t.StartsWith("Includes"));
        }

        [Fact]
        public void FamilyPopupPutsSwitchedOnMembersInTheCartAndTakesSwitchedOffOnesOut()
        {
            Home(true);
            AllTests("lipid");

            Screen.Tap(CartGlyph);
            Assert.True(Phone.WaitFor(() => Screen.Current is FamilyPopup));
            // On first open every member is switched off.
            Assert.Equal(new[] { "Lipid Profile", "Please select family member", "Ali Raza", "[off]", "Sana Ali", "[off]", "Ahmed Ali", "[off]" }, Phone.Texts().Take(8));
            AddToCart(1, 2);
            // Members 1 and 2 each got the test, so the cart label reads "2".
            Assert.Contains("2", Phone.Texts());
            Screen.Tap("Detail");
            Assert.True(Phone.WaitFor(() => Screen.Current is TestDetailView));
            Screen.Tap("Add To Cart");
            Assert.True(Phone.WaitFor(() => Screen.Current is FamilyPopup));
            // Reopened from the detail page, the popup shows who already has this test.
            Assert.Equal(new[] { "[on]", "[on]", "[off]" }, Phone.Texts().Where(t => t.StartsWith("[")));
            // Switching member 1 off removes their entry, leaving only Sana Ali and a label of
            // "1".
            AddToCart(1);

            Assert.Equal(new[] { "Sana Ali" }, Root.Instance.Cart.Select(c => c.Family.Name));
            Assert.Contains("1", Phone.Texts());
        }

        [Fact]
        public void FamilyPopupLeavesOutAMemberMergedAwayAfterTheTestWasAdded()
        {
            Home(true);
            AllTests("lipid");
            Screen.Tap(CartGlyph);
            // The test goes into the cart for Ahmed Ali before the merge.
            AddToCart(3);
            Screen.Back();
            Screen.Tap("Reports");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Ali Raza") && !UserDialogs.IsLoading));
            Phone.OpenMerge(1, 2);
            Screen.Tap("Default", 2);
            Screen.Tap("Submit");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Merge request for Mr./Miss. Ali Raza is submitted")));
            Screen.Tap("Ok");
            Assert.True(Phone.WaitFor(() => Screen.Current is UpdatedHomeView));

            AllTests("lipid");
            Screen.Tap(CartGlyph);
            Assert.True(Phone.WaitFor(() => Screen.Current is FamilyPopup), "the family popup did not open");
            // Skip(2) passes the test name and prompt line (see the order at 354). Only two
            // members remain, though the cart held the test for Ahmed Ali.
            Assert.Equal(new[] { "Ali Raza", "[off]", "Sana Ali", "[off]" }, Phone.Texts().Skip(2).Take(4));
        }

        [Fact]
        public void CartGroupsByMemberWithTotalsAndRemovesOnlyWhenConfirmed()
        {
            Home(true);
            AllTests("lipid");
            Screen.Tap(CartGlyph);
            AddToCart(1, 2);
            Screen.Type("lipid", "complete blood");
            Screen.Tap(CartGlyph);
            AddToCart(1);

            OpenCart();
            // Three items total 2200 + 900 + 2200 = 5300, grouped under each member.
            Assert.Equal(new[] { "My Cart", "Ali Raza", "Lipid Profile", "2200 PKR", "delete.png", "Complete Blood Count", "900 PKR", "delete.png", "Sana Ali", "Lipid Profile", "2200 PKR", "delete.png", "Total Test: 3", "5300 PKR", "Proceed To Check out" }, Phone.Texts());
            Screen.Tap("delete.png", 3);
            // Before AnswerConfirm is set, tapping delete leaves all three items.
            Assert.Equal(3, Root.Instance.Cart.Count);
            UserDialogs.AnswerConfirm = message => true;
            Screen.Tap("delete.png", 3);
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Total Test: 2")));
            // Both remaining items are deleted from the first position, each time the current
            // first row.
            Screen.Tap("delete.png", 1);
            Screen.Tap("delete.png", 1);
            Assert.True(Phone.WaitFor(() => Phone.Texts().SequenceEqual(new[] { "My Cart", "Your cart is empty." })));
        }

        [Fact]
        public void CheckoutOfAPlacePickedOnTheMapPlacesTheOrderAndStoresTheRequest()
        {
            Home(true);
            AllTests("lipid");
            Screen.Tap(CartGlyph);
            // Members 1 and 3, so checkout places one order each for Ali Raza and Ahmed Ali.
            AddToCart(1, 3);
            OpenCart();

            Screen.Tap("Proceed To Check out");
            Assert.True(Phone.WaitFor(() => Screen.Current is ConfirmCheckoutView && Phone.Texts().Contains("MM Alam Road, Gulberg II, Lahore, Pakistan")));
            Assert.Equal(new[] { "Ali Raza", "x1", "2200 PKR", "Ahmed Ali", "x1", "2200 PKR", "Total Test: 2", "4400 PKR" }, Phone.Texts().Skip(2).Take(8));
            Screen.Tap("Pick on Map");
            Phone.MapAt("MM Alam Road, Gulberg II, Lahore, Pakistan");
            // Polled until the place-suggestion list is gone before searching.
            Assert.True(Phone.WaitFor(() => !Screen.Elements(Screen.Current).OfType<ListView>().Any()));
            Screen.Type("MM Alam Road, Gulberg II, Lahore, Pakistan", "Liberty");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Liberty Market")));
            Screen.Tap("Liberty Market");
            // The order's latitude (31.4676, asserted below) comes from this region centre, while
            // its address text comes from the next MapAt.
            Phone.MapAt("Liberty Market, Gulberg III, Lahore, Pakistan").MoveToRegion(
                Xamarin.Forms.GoogleMaps.MapSpan.FromCenterAndRadius(new Xamarin.Forms.GoogleMaps.Position(31.4676, 74.2660), Xamarin.Forms.GoogleMaps.Distance.FromKilometers(1)));
            Phone.MapAt("Emporium Mall, Johar Town, Lahore, Pakistan");
            Screen.Tap("Confirm Address");
            Assert.True(Phone.WaitFor(() => !UserDialogs.IsLoading));
            var tomorrow = DateTime.Today.AddDays(1);
            PickDate(tomorrow);
            // The 10:00 slot on tomorrow's date gives a pickup of tomorrow plus 10 hours.
            Screen.Pick("Select time slot", "10:00");
            Screen.Tap("Check out");

            Assert.True(Phone.WaitFor(() => Phone.Texts().Any(t => t.StartsWith("Dear Ahmed Ali."))), "no order for the second member");
            // The second-to-last order is the first member's (patient 1001).
            var order = _backend.Store.Orders[^2];
            Assert.Equal((1001, tomorrow.AddHours(10), "Emporium Mall, Johar Town, Lahore, Pakistan", 31.4676), (order.Patient.ID, order.Pickup, order.Address.Address, order.Address.Latitude));
            // Each of the two orders carries only test code 1004.
            Assert.Equal(new[] { (1001L, 1004), (1003L, 1004) }, _backend.Store.Orders.TakeLast(2).Select(o => (o.Patient.ID, o.TestCodes.Single())));
            Assert.Contains($"scheduled for {tomorrow.AddHours(10):f} at Emporium Mall, Johar Town, Lahore, Pakistan. Your visit number is {_backend.Store.Orders.Last().Number}", string.Join(" ", Phone.Texts()));
            // The request is stored locally under the order's Uuid with the patient name.
            Assert.Equal("Ali Raza", DbClient.GetConnection().Table<RequestTable>().FirstAsync(r => r.RequestID == order.Uuid).Result.PatientName);
            Assert.Empty(Root.Instance.Cart);
        }

        [Fact]
        public void CheckoutToASavedAddressNeedsATimeSlot()
        {
            Home(true);
            AllTests("lipid");
            Screen.Tap(CartGlyph);
            AddToCart(2);
            OpenCart();
            Screen.Tap("Proceed To Check out");
            Assert.True(Phone.WaitFor(() => Screen.Current is ConfirmCheckoutView && Phone.Texts().Contains("MM Alam Road, Gulberg II, Lahore, Pakistan")));
            Screen.Tap("Saved Addresses");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Flat 4, Block C, Model Town, Lahore")));
            Screen.Tap("Flat 4, Block C, Model Town, Lahore");
            Screen.Tap("Close");
            int orders = _backend.Store.Orders.Count;

            Screen.Tap("Check out");
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("please select time slot.")));
            // With no slot chosen the order is refused before it reaches the backend.
            Assert.Equal(orders, _backend.Store.Orders.Count);
            Screen.Tap("Ok");
            PickDate(DateTime.Today.AddDays(2));
            Screen.Pick("Select time slot", "07:00");
            Screen.Tap("Check out");

            Assert.True(Phone.WaitFor(() => _backend.Store.Orders.Count == orders + 1));
            // Member 2 is patient 1002; the saved address tapped above has Id 2.
            Assert.Equal((1002, 2), (_backend.Store.Orders.Last().Patient.ID, _backend.Store.Orders.Last().Address.Id));
        }

        [Fact]
        public void ProceedOfflineOrWithTheLocationServiceOffStaysOnTheCart()
        {
            Home(true);
            AllTests("lipid");
            Screen.Tap(CartGlyph);
            AddToCart(1);
            OpenCart();
            // Turned off while on the cart, so "Proceed To Check out" meets no network.
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", "none");

            Screen.Tap("Proceed To Check out");
            Assert.True(Phone.WaitFor(() => HeadlessPlatform.Alerts.LastOrDefault()?.Message == "Please make sure you are conected to internet"));
            // Used here to clear both overrides: the network comes back but the GPS fix goes, so
            // the next tap meets the location check instead.
            Dispose();
            Screen.Tap("Proceed To Check out");
            Assert.True(Phone.WaitFor(() => HeadlessPlatform.Alerts.LastOrDefault()?.Message == "Please make sure device location service is enabled."));
            // Neither failure leaves the cart page.
            Assert.IsType<CartView>(Screen.Current);
        }
    }
}
