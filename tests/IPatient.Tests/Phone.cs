using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IPatient.Host;
using IPatient.Services.BO;
using IPatient.ViewModels;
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
            WaitFor(() => new[] { Root.Instance.TetsDataState, Root.Instance.LocationDataState, Root.Instance.SliderDataState }.All(s => s != Models.Enums.DataState.Fetching));
            SignedOut();
            var app = Head.Start(backend.Url, DataFolder);
            if (!app.Properties.TryGetValue("onboardingcompleted", out var done) || !(bool)done)
            {
                app.Properties["onboardingcompleted"] = true;
                app.SavePropertiesAsync().Wait();
                app = Head.Start(backend.Url, DataFolder);
            }
            Assert.True(WaitFor(() => Screen.Current is UpdatedHomeView), "the main tabs did not come up");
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
            Assert.True(WaitFor(() => Screen.Current is Views.PopUps.OTPAuthenticate), "the OTP popup did not open");
            Screen.Type("OTP", $"{backend.Otp(mobile)}");
            Screen.Tap("CONFIRM");
            Assert.True(WaitFor(() => Root.Instance.Currentuser != null && !PopupNavigation.Instance.PopupStack.Any()), "not signed in");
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
            Assert.True(WaitFor(() => map.Pins.FirstOrDefault()?.Label == name
                && Screen.Elements(Screen.Current).OfType<Entry>().Any(e => e.Placeholder == "Search Address" && e.Text == name)), "the map did not come to rest at " + name);
            return map;
        }

        /// <summary>
        /// Taps the Home tile or Others item and waits for its request page to finish loading.
        /// </summary>
        public static HomeServiceRequestViewModel Open(string tile)
        {
            Screen.Tab("Home");
            Screen.Tap(tile);
            HomeServiceRequestViewModel vm = null;
            Assert.True(WaitFor(() => (vm = Screen.Current.BindingContext as HomeServiceRequestViewModel) != null
                && vm.AddressCollection != null && !vm.IsBusy && !Acr.UserDialogs.UserDialogs.IsLoading), tile + " did not open its page");
            return vm;
        }

        /// <summary>
        /// Signs in the family's mobile and opens Book Home Sampling, with the member picked if one is given.
        /// </summary>
        public static HomeServiceRequestViewModel Book(BackendFixture backend, string member = null)
        {
            SignIn(backend, "03001234567");
            var vm = Open("Book");
            if (member != null)
            {
                Screen.Pick("Select patient", member);
            }
            return vm;
        }

        /// <summary>
        /// From the Reports page, opens Merge Records; with members given (1 = first), ticks them
        /// and submits to the choice of the member to keep.
        /// </summary>
        public static void OpenMerge(params int[] members)
        {
            Screen.Tap("Merge Records");
            Assert.True(WaitFor(() => Screen.Current is MergeView && !Acr.UserDialogs.UserDialogs.IsLoading));
            if (members.Any())
            {
                foreach (var member in members)
                {
                    Screen.Toggle(member);
                }
                Screen.Tap("Submit");
                Assert.True(WaitFor(() => Screen.Current is MergeFinalizeView && !Acr.UserDialogs.UserDialogs.IsLoading), "the members to keep were not offered");
            }
        }

        /// <summary>
        /// Every text shown on the page (by default the one on top), one line each.
        /// </summary>
        public static List<string> Texts(Page page = null)
        {
            return Screen.Elements(page ?? Screen.Current).Select(Screen.TextOf).Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
        }

        /// <summary>
        /// Waits until the screen shows every one of the texts.
        /// </summary>
        public static void Shows(params string[] texts)
        {
            Assert.True(WaitFor(() => !texts.Except(Texts()).Any()), "shown: " + string.Join(" | ", Texts()));
        }

        /// <summary>
        /// The user stored on the phone.
        /// </summary>
        public static Models.Patient.Login Stored() => ViewModelLocator.Resolve<IUserService>().GetUser().Result;

        /// <summary>
        /// Runs the touches and gives the lines printed meanwhile, once one contains the awaited text.
        /// </summary>
        public static string[] Printed(string awaited, Action touches)
        {
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                touches();
                Assert.True(WaitFor(() => printed.ToString().Contains(awaited)), "nothing printed " + awaited);
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Waits until the condition holds, as a user waits for the screen; false after the time.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (DateTime.UtcNow < until)
            {
                try
                {
                    if (condition())
                    {
                        return true;
                    }
                }
                catch (InvalidOperationException)
                {
                }
                catch (ArgumentOutOfRangeException)
                {
                    // A list on the screen shrank while it was read.
                }
                Thread.Sleep(50);
            }
            return false;
        }

        /// <summary>
        /// Closes every popup left open.
        /// </summary>
        public static void ClosePopups()
        {
            while (PopupNavigation.Instance.PopupStack.Any())
            {
                PopupNavigation.Instance.PopAsync().Wait();
            }
        }

        /// <summary>
        /// What a fresh installation has: no popups, no stored user, an empty cart.
        /// </summary>
        static void SignedOut()
        {
            ClosePopups();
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

        /// <summary>
        /// Points the app at a loopback port that nothing listens on; the test puts the backend's
        /// URL back.
        /// </summary>
        public static void Unreachable()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            App.BackendUrl = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
        }
    }
}
