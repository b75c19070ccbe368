/*
 * Checks the Locations tab and the WhatsApp tile by launching the app against the backend fixture
 * and comparing the map's pins, its visible region and the list's texts with the fixture's lab
 * data. AddressesIn builds each expected pin list from the store, in store order. Several tests
 * change shared state, such as Root.Instance.Locations, the cached location table, the store's
 * labs, the GPS and network variables or the current culture, and put it back in finally blocks so
 * later tests see the original data.
 */
using System;
using System.Globalization;
using System.Linq;
using IPatient.Host;
using IPatient.Models.Enums;
using IPatient.Services.BO;
using IPatient.Services.DataBase;
using IPatient.ViewModels.Base;
using Xamarin.Forms.GoogleMaps;
using Xunit;
using static FormsPlatform.HeadlessPlatform;

namespace IPatient.Tests
{
    /// <summary>
    /// The Locations tab (labs by city on the map and in a list, labs near me, refresh) and the
    /// Home WhatsApp tile.
    /// </summary>
    [Collection("App")]
    public class LocationsTests : IClassFixture<BackendFixture>
    {
        private readonly BackendFixture _backend;

        public LocationsTests(BackendFixture backend)
        {
            _backend = backend;
        }

        /// <summary>The map on screen, or null while the list is shown.</summary>
        private static Map ShownMap => Screen.Elements(Screen.Current).OfType<Map>().SingleOrDefault();

        /// <summary>
        /// Pin addresses in map order, so comparing with AddressesIn also checks the order.
        /// </summary>
        private static string[] Pins => ShownMap.Pins.Select(p => p.Address).ToArray();

        /// <summary>
        /// A missing Status gives null, and null != false is true, so only labs explicitly marked
        /// false are left out.
        /// </summary>
        private string[] AddressesIn(string city) =>
            _backend.Store.Labs.Where(l => $"{l["CityName"]}" == city && l["Status"]?.GetValue<bool>() != false).Select(l => $"{l["Address1"]}").ToArray();

        private static void OpenLocations()
        {
            Screen.Tab("Locations");
            Assert.True(Phone.WaitFor(() => ShownMap.Pins.Any()), "no pins on the map");
        }

        /// <summary>
        /// Compares to three decimal places, and the radius is in kilometres.
        /// </summary>
        private static void AssertCentre(double latitude, double longitude, double km)
        {
            var region = ShownMap.VisibleRegion;
            Assert.Equal(latitude, region.Center.Latitude, 3);
            Assert.Equal(longitude, region.Center.Longitude, 3);
            Assert.Equal(km, region.Radius.Kilometers, 3);
        }

        [Fact]
        public void LocationsTabPinsTheChosenCitysLabsAndSwitchesBetweenMapAndList()
        {
            Phone.Launch(_backend);
            OpenLocations();

            // Lahore is the city selected when the tab opens.
            Assert.Equal(AddressesIn("Lahore"), Pins);
            Screen.Pick("Lahore", "Karachi");
            Assert.Equal(AddressesIn("Karachi"), Pins);
            Screen.Tap("List View");
            Assert.Null(ShownMap);
            Assert.Contains("Bralefen Lab - Clifton", Phone.Texts());
            Screen.Tap("Map View");
            Assert.DoesNotContain("Bralefen Lab - Clifton", Phone.Texts());
            Assert.Equal(AddressesIn("Karachi"), Pins);

            // A phone set to a comma-decimal language, a lab with fractional seconds.
            var gulberg = Root.Instance.Locations.First(l => l.CityName == "Lahore");
            // Saved so the finally block can restore the shared lab and the thread culture for
            // later tests.
            var (latitude, culture) = (gulberg.Latitude, CultureInfo.CurrentCulture);
            // Degrees, minutes and decimal seconds, parsed while the culture uses a comma as its
            // decimal separator.
            gulberg.Latitude = "31°31'13.5\"N";
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Screen.Pick("Karachi", "Lahore");
                // 31 + 31/60 + 13.5/3600 = 31.520417 and 74 + 21/60 + 31/3600 = 74.358611, centred
                // with the 10 km radius used when a city is chosen.
                AssertCentre(31 + 31 / 60d + 13.5 / 3600d, 74 + 21 / 60d + 31 / 3600d, 10);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                gulberg.Latitude = latitude;
            }
        }

        [Fact]
        public void ListCardShowsTheLabAndItsMapIconShowsThatLabOnTheMap()
        {
            Phone.Launch(_backend);
            OpenLocations();
            Screen.Tap("List View");

            var texts = Phone.Texts();
            // The five texts that follow the lab's name make up one card, in this order.
            Assert.Equal(new[] { "Bralefen Lab - Model Town", "maparrow.png", "042-35861002", "https://lab.example/model-town", "12 Link Road, Model Town" },
                texts.Skip(texts.IndexOf("Bralefen Lab - Model Town")).Take(5));
            Screen.Tap("maparrow.png", 2);

            // The lab's position, 31 + 28/60 + 50/3600 = 31.480556 and 74 + 19/60 + 26/3600 =
            // 74.323889, is shown with a 1 km radius.
            AssertCentre(31 + 28 / 60d + 50 / 3600d, 74 + 19 / 60d + 26 / 3600d, 1);
        }

        [Fact]
        public void NearbyLabsPinsTheLabsWithinFiveKilometresAndMovesTheMapThere()
        {
            // The GPS fix the app reads; it is cleared in finally.
            Environment.SetEnvironmentVariable("IPATIENT_GPS", "31.5,74.35");
            try
            {
                Phone.Launch(_backend);
                OpenLocations();
                Screen.Tap("Nearby Labs");

                Assert.True(Phone.WaitFor(() => Pins.Length == 2), "the nearby pins were not drawn");
                Assert.Equal(new[] { "45-B Main Boulevard, Gulberg III", "12 Link Road, Model Town" }, Pins);
                // The map centres on the fix with the five-kilometre search radius.
                AssertCentre(31.5, 74.35, 5);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IPATIENT_GPS", null);
            }
        }

        [Fact]
        public void NearbyLabsWithoutAFixAlertsAndKeepsTheCitysPins()
        {
            // No GPS fix is set in this test, so the app has no location to read.
            Phone.Launch(_backend);
            OpenLocations();

            Screen.Tap("Nearby Labs");
            Assert.True(Phone.WaitFor(() => Alerts.Any()));
            Assert.Equal("Unable to get current location. Please make sure location is enabled.", Alerts.Single().Message);
            // The city's pins stay as they were after the failed lookup.
            Assert.Equal(AddressesIn("Lahore"), Pins);
        }

        [Fact]
        public void RefreshLocationsLoadsTheLabsTheFirstLoadMissedIntoTheMapAndTheCache()
        {
            var labs = _backend.Store.Labs;
            // Clears both the in-memory labs and the cached table, and empties the backend, so the
            // first load can only fail.
            Root.Instance.Locations = null;
            ViewModelLocator.Resolve<ILocationService>().AddLocations(new()).Wait();
            _backend.Store.Labs = new();
            try
            {
                Phone.Launch(_backend);
                Assert.True(Phone.WaitFor(() => Root.Instance.LocationDataState == DataState.Error));
            }
            finally
            {
                // Restored before refreshing, so that Refresh Locations finds the labs the first
                // load missed.
                _backend.Store.Labs = labs;
            }

            Screen.Tab("Locations");
            Assert.Empty(ShownMap.Pins);
            Screen.Tap("Refresh Locations");

            Assert.True(Phone.WaitFor(() => Pins.SequenceEqual(AddressesIn("Lahore"))), "the refreshed pins were not drawn");
            // The cache now holds every lab that is not marked inactive.
            Assert.Equal(labs.Count(l => l["Status"]?.GetValue<bool>() != false), ViewModelLocator.Resolve<ILocationService>().LocationsCount().Result);
        }

        [Fact]
        public void RefreshTakesTodaysCacheAndReloadsAnOlderOneFromTheBackendUnlessOffline()
        {
            var service = ViewModelLocator.Resolve<ILocationService>();
            Phone.Launch(_backend);
            OpenLocations();
            var loaded = Root.Instance.Locations;
            var cached = loaded.ToList();
            // A marker lab in the cache lets the first pin show whether a refresh used the cache
            // or the backend.
            cached[0] = new Models.Location.Location { Address1 = "Cached Gulberg", CityName = "Lahore", Latitude = "31°31'13\"N", Longitude = "74°21'31\"E" };
            service.AddLocations(cached).Wait();

            string RefreshedFirstLab(string network = null)
            {
                // Cleared so that each refresh must load from the cache or the backend rather than
                // from memory.
                Root.Instance.Locations = null;
                Environment.SetEnvironmentVariable("IPATIENT_NETWORK", network);
                Screen.Tap("Refresh Locations");
                Assert.True(Phone.WaitFor(() => !Acr.UserDialogs.UserDialogs.IsLoading));
                Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
                return Pins[0];
            }

            try
            {
                Assert.Equal("Cached Gulberg", RefreshedFirstLab());
                // Dates every cached row to yesterday, so the cache is no longer today's.
                DbClient.GetConnection().ExecuteAsync("UPDATE LocationTable SET RefreshDate = ?", DateTime.Now.AddDays(-1)).Wait();
                // Offline, even a stale cache is used.
                Assert.Equal("Cached Gulberg", RefreshedFirstLab("none"));
                Assert.Equal(AddressesIn("Lahore")[0], RefreshedFirstLab());
                // Reloading from the backend also rewrites the cache.
                Assert.Equal(AddressesIn("Lahore")[0], service.GetLocations().Result[0].Address1);
            }
            finally
            {
                Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
                Root.Instance.Locations = loaded;
                service.AddLocations(loaded).Wait();
            }
        }

        [Fact]
        public void WhatsAppTileOpensTheChatWithTheLabsNumber()
        {
            Phone.Launch(_backend);

            // Printed captures console output, where the app's launcher writes each URI it opens
            // after a "Launcher: " prefix.
            var opened = Phone.Printed("Launcher: ", () => Screen.Tap("Whatsapp"));

            Assert.Contains("Launcher: whatsapp://send?phone=920000000000&text=hi", opened);
        }
    }
}
