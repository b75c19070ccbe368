/*
 * Starts the app and tracks its lifecycle. The constructor sets three Root data states to Idol,
 * resolves the settings service and, with mocks off, has the locator update its dependencies.
 * Outside UWP, OnStart requests app info from the web service, waiting at most one second, and
 * then initializes navigation. DeviceId, NotificationToken and IsLogin keep strings in
 * Application.Current.Properties, which returns null when the key is absent and saves after each
 * write. A new push token is stored under both keys, and the device is registered when IsLogin is
 * not blank.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;
using IPatient.ViewModels.Base;
using IPatient.Services.Navigation;
using FFImageLoading.Forms;
using IPatient.Services.Web;
using IPatient.Services.Settings;
using Plugin.Media;
using Acr.UserDialogs;
using System.Net;
using TinyIoC;

namespace IPatient
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        #region Constants
        /// <summary>
        /// Android gets a fixed LAN host and every other platform gets localhost.
        /// </summary>
        public static string IPAddress = Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.Android ? "192.168.1.5" : "localhost";
        public static string BackendUrl = "https://app.labservice.example/";
        /// <summary>
        /// Starts true and changes in OnStart, OnSleep and OnResume.
        /// </summary>
        public static bool IsInBackground = true;
        #endregion

        #region Shared
        private ISettingsService _settingsService;
        public static bool ShouldExpireUnlockedTokens;
        #endregion

        public static Action AppBackgrounded { get; set; }

        /// <summary>
        /// Resolved on first Value access rather than at type load, so it uses the locator's
        /// registrations at that moment, such as after UpdateDependencies runs in InitApp.
        /// </summary>
        private static readonly Lazy<IWebServices> WebService =
          new Lazy<IWebServices>(() => ViewModelLocator.Resolve<IWebServices>());

        public App()
        {
            InitializeComponent();
            InitApp();
        }

        private void InitApp()
        {
            Root.Instance.TetsDataState = Models.Enums.DataState.Idol;
            Root.Instance.LocationDataState = Models.Enums.DataState.Idol;
            Root.Instance.SliderDataState = Models.Enums.DataState.Idol;
            _settingsService = ViewModelLocator.Resolve<ISettingsService>();
            // UseMocks is forced false here, so the branch below always runs and the locator
            // always switches to the non-mock dependencies.
            _settingsService.UseMocks = false;
            if (!_settingsService.UseMocks)
            {
                ViewModelLocator.UpdateDependencies(_settingsService.UseMocks);
            }
        }

        private async Task InitNavigation()
        {
            // Blocks the calling thread for up to 1000 ms. Navigation starts whether or not the
            // call has finished, and its result is not read.
            WebService.Value.GetAppInfoDetails().Wait(1000);
            var navigationService = ViewModelLocator.Resolve<INavigationService>();
            await navigationService.InitializeAsync();
        }
        protected async override void OnStart()
        {
            IsInBackground = false;
            if (Device.RuntimePlatform != "UWP")
                await InitNavigation();
            base.OnResume();
        }

        protected override void OnSleep()
        {
            IsInBackground = true;
        }

        protected override void OnResume()
        {
            IsInBackground = false;
        }
        public static async Task RegisterPushnotificationToken(string pushnotificationToken)
        {
            NotificationToken = pushnotificationToken;
            // The device id is set to the push token itself, so both stored keys hold the same
            // value.
            DeviceId = pushnotificationToken;
            // Registration runs only when a non-blank login marker is stored. Before login, the
            // token is only saved.
            if (!string.IsNullOrWhiteSpace(IsLogin))
            {
                WebService.Value.RegisterDevice();
            }
        }
        public static async Task HandleNotificationOnForeground(string payload, string message)
        {
        }
        public static string DeviceId
        {
            get
            {
                // Reading a key that was never set returns null instead of throwing.
                if (!Application.Current.Properties.ContainsKey("DeviceId"))
                {
                    return null;
                }

                return (string)Application.Current.Properties["DeviceId"];
            }
            set
            {
                Application.Current.Properties["DeviceId"] = value;
                // The save is started but not awaited, so the setter returns before persistence
                // completes.
                Application.Current.SavePropertiesAsync();
            }
        }
        public static string NotificationToken
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("NotificationToken"))
                {
                    return null;
                }

                return (string)Application.Current.Properties["NotificationToken"];
            }
            set
            {
                Application.Current.Properties["NotificationToken"] = value;
                Application.Current.SavePropertiesAsync();
            }
        }
        public static string IsLogin
        {
            get
            {
                if (!Application.Current.Properties.ContainsKey("IsLogin"))
                {
                    return null;
                }

                return (string)Application.Current.Properties["IsLogin"];
            }
            set
            {
                Application.Current.Properties["IsLogin"] = value;
                Application.Current.SavePropertiesAsync();
            }
        }
    }

    /// <summary>
    /// A single shared Instance is created when the type is first used. The class has no members
    /// yet.
    /// </summary>
    public class GlobalSettings
    {
        public static GlobalSettings Instance { get; } = new GlobalSettings();
        public GlobalSettings()
        {

        }
    }
}
