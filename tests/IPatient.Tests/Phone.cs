using System;
using System.IO;
using System.Linq;
using IPatient.Host;
using IPatient.Services.BO;
using IPatient.ViewModels.Base;
using IPatient.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// The phone the app tests run the app on: starts it through the head as the start program
    /// does, against the test's own backend, and brings it to the main tabs.
    /// </summary>
    public static class Phone
    {
        /// <summary>
        /// One data folder for the run: the app's database connection lives as long as the process.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ipatient-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Starts the app with nobody signed in and waits for the main tabs' Home.
        /// </summary>
        public static App Launch(BackendFixture backend)
        {
            // One app runs at a time on a phone: let the last one's loading finish first.
            Screen.WaitFor(() => new[] { Root.Instance.TetsDataState, Root.Instance.LocationDataState, Root.Instance.SliderDataState }.All(s => s != Models.Enums.DataState.Fetching));
            SignedOut();
            var app = Head.Start(backend.Url, DataFolder);
            if (!app.Properties.TryGetValue("onboardingcompleted", out var done) || !(bool)done)
            {
                app.Properties["onboardingcompleted"] = true;
                app.SavePropertiesAsync().Wait();
                app = Head.Start(backend.Url, DataFolder);
            }
            Assert.True(Screen.WaitFor(() => Screen.Current is UpdatedHomeView), "the main tabs did not come up");
            return app;
        }

        /// <summary>
        /// Launches and signs in through the Login popup with the OTP the backend sent.
        /// </summary>
        public static App SignIn(BackendFixture backend, string mobile)
        {
            var app = Launch(backend);
            Screen.Tab("Account");
            Screen.Tap("Login");
            Screen.Type("Mobile number", mobile);
            Screen.Tap("LOGIN");
            Assert.True(Screen.WaitFor(() => Screen.Current is Views.PopUps.OTPAuthenticate), "the OTP popup did not open");
            Screen.Type("OTP", $"{backend.Otp(mobile)}");
            Screen.Tap("CONFIRM");
            Assert.True(Screen.WaitFor(() => Root.Instance.Currentuser != null && !PopupNavigation.Instance.PopupStack.Any()), "not signed in");
            return app;
        }

        /// <summary>
        /// Waits for the current page's map to come to rest on its pin with the name that the
        /// camera's lookup gave it, shown in the address search: a lookup still in flight would
        /// overwrite what is picked next. Gives that map.
        /// </summary>
        public static Xamarin.Forms.GoogleMaps.Map MapAt(string name)
        {
            var map = Screen.Elements(Screen.Current).OfType<Xamarin.Forms.GoogleMaps.Map>().Single();
            Assert.True(Screen.WaitFor(() => map.Pins.FirstOrDefault()?.Label == name
                && Screen.Elements(Screen.Current).OfType<Entry>().Any(e => e.Placeholder == "Search Address" && e.Text == name)), "the map did not come to rest at " + name);
            return map;
        }

        /// <summary>
        /// What a fresh installation has: no popups, no stored user, an empty cart.
        /// </summary>
        static void SignedOut()
        {
            while (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAsync().Wait();
            }
            Directory.CreateDirectory(DataFolder);
            if (Application.Current != null)
            {
                App.IsLogin = "False";
                ViewModelLocator.Resolve<IUserService>().RemovePreviousUser().Wait();
            }
            Root.Instance.Currentuser = null;
            Root.Instance.FamilyMembers = null;
            Root.Instance.Cart.Clear();
        }
    }
}
