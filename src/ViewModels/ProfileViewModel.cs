/*
 * Backs the profile screen. It reads the signed-in account from Root.Instance and derives a self
 * patient and a display name from it. It also offers commands for login, logout, wallet, merge,
 * family, about and social links. The properties read Root directly and store nothing, so the view
 * only updates when UpdateUI raises their change notifications; InitializeAsync, the command
 * handlers and a 'userupdated' subscription all end in that call. Login opens a popup bound to
 * this view model, and logout clears the server device registration, the stored user, Root state
 * and the cart, in that order.
 */
using System;
using System.Threading.Tasks;
using IPatient.Services.Settings;
using MvvmHelpers;
using Xamarin.Forms;
using IPatient.Services.Web;
using System.Linq;
using IPatient.Models;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using IPatient.Services.BO;
using Xamarin.Essentials;
using IPatient.Models.Enums;
using IPatient.ViewModels.Base;
using Acr.UserDialogs;
using Xamarin.CommunityToolkit.Extensions;
using IPatient.Models.Patient;
using System.Windows.Input;
using IPatient.Services.WhatsApp;

namespace IPatient.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        #region Fields
        ISettingsService _settingsService;
        IWebServices _webService;
        IUserService _userService;
        IWhatsAppChat _whatsAppChat;
        #region Commands
        /// <summary>
        /// Every read of this property returns a new Command whose async lambda awaits the handler;
        /// the other command properties below follow the same pattern.
        /// </summary>
        public ICommand ProfileLoginCommand
        {
            get
            {
                return new Command(async () => await login());
            }
        }
        public ICommand LogoutCommand
        {
            get
            {
                return new Command(async () => await logout());
            }
        }
        public ICommand CallCllCommand
        {
            get
            {
                return new Command(async () => await CallCll());
            }
        }
        public ICommand WalletCllCommand
        {
            get
            {
                return new Command(async () => await WalletCll());
            }
        }
        public ICommand MergeCllCommand
        {
            get
            {
                return new Command(async () => await MergeCll());
            }
        }
        public ICommand AboutusCommand
        {
            get
            {
                return new Command(async () => await Aboutus());
            }
        }
        public ICommand ManageFamilyCommand
        {
            get
            {
                return new Command(async () => await ManageFamily());
            }
        }
        public ICommand SocialTapCommand
        {
            get
            {
                // The command parameter is the icon name handed to SocialTap.
                return new Command<string>(async (a) => await SocialTap(a));
            }
        }
        #endregion
        #endregion

        #region Methods
        public override async Task InitializeAsync(object navigationData)
        {

            IsBusy = true;


            // The stored user is loaded into Root only when at least one exists locally; with
            // none, Root keeps whatever it already held and the view just refreshes.
            if (await _userService.UserCount() > 0)
            {
                Root.Instance.Currentuser = await _userService.GetUser();

                OnPropertyChanged("Currentuser");
                OnPropertyChanged("SelfUser");
                OnPropertyChanged("IsLogin");
                OnPropertyChanged("DisplayName");
            }

            // Runs in both cases and re-raises the same notifications on the main thread.
            UpdateUI();
            IsBusy = false;
        }

        #endregion
        #region (De)Constructor
        public ProfileViewModel(IWebServices webServices, IPatient.Services.Settings.ISettingsService settingsService, IWhatsAppChat whatsAppChat)
        {
            _settingsService = settingsService;
            _webService = webServices;
            _whatsAppChat = whatsAppChat;
            // The user service is resolved from the locator rather than injected like the other
            // services.
            _userService = ViewModelLocator.Resolve<IUserService>();
            // Whenever a Root sender publishes 'userupdated', the bindings are refreshed.
            MessagingCenter.Subscribe<Root>(this, "userupdated", (a) =>
            {
                UpdateUI();
            });
        }

        #region Propeties
        /// <summary>
        /// Read straight from Root on each access with no backing field, so a change in Root shows
        /// only after an explicit notification.
        /// </summary>
        public IPatient.Models.Patient.Login Currentuser
        {
            get
            {
                return Root.Instance.Currentuser;
            }

        }

        /// <summary>
        /// With one patient that patient is returned. When IsSelfAvailble is set, the entry with
        /// FamilyID 0 is returned, or the first entry if none has it. Otherwise the first entry is
        /// returned. With no user or no patients the result is null.
        /// </summary>
        public IPatient.Models.Patient.PatientInfo SelfUser
        {
            get
            {
                var user = Root.Instance.Currentuser;
                if (user != null && user.Patients.Any())
                {
                    if (user.Patients.Count == 1)
                    {
                        return user.Patients.FirstOrDefault();
                    }
                    else if (user.IsSelfAvailble)
                        return user.Patients.FirstOrDefault(t => t.FamilyID == 0) ?? user.Patients.FirstOrDefault();
                    return user.Patients.FirstOrDefault();
                }
                return null;
            }

        }

        /// <summary>
        /// Prefers the patient whose FamilyRelation is the string '0' and shows their first and
        /// last name. Failing that, it falls back to SelfUser's Mobile, and SelfUser is non-null
        /// here because Patients has an entry. With no user or no patients the result is empty.
        /// SelfUser matches on FamilyID while this matches on FamilyRelation, so the two can pick
        /// different patients.
        /// </summary>
        public string DisplayName
        {
            get
            {
                var user = Root.Instance.Currentuser;
                if (user != null && user.Patients.Any())
                {
                    var selfUser = user.Patients.FirstOrDefault(t => t.FamilyRelation == "0");
                    if (selfUser != null) return $"{selfUser.FirstName} {selfUser.LastName}";
                    else return SelfUser.Mobile;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Mirrors Root.Instance.IsLogin; nothing in this class sets it.
        /// </summary>
        public bool IsLogin
        {
            get
            {
                return Root.Instance.IsLogin;
            }
        }




        #endregion

        #endregion

        #region Methods
        private async Task login()
        {
            IPopupNavigation navigation = PopupNavigation.Instance;
            // The mobile number and OTP are cleared before the popup opens so it starts empty; the
            // popup binds to them through this view model.
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;

            await navigation.PushAsync(new IPatient.Views.PopUps.Login() { BindingContext = this });
            UpdateUI();
        }

        private async Task logout()
        {
            // Nothing happens unless the user confirms with Yes.
            var result = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Are you sure you want to logout?", "Yes", "No");
            if (result)
            {
                // The device is removed on the server first; if this call throws, the exception
                // leaves the method before any local state is cleared.
                await _webService.RemoveDevice();

                // App.IsLogin is a string flag, set to 'False' here.
                App.IsLogin = "False";
                await _userService.RemovePreviousUser();
                Root.Instance.Currentuser = null;
                Root.Instance.FamilyMembers = null;
                // The cart is cleared on the main thread, and only when it exists and has items.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                    {
                        Root.Instance.Cart.Clear();
                    }
                });
                UpdateUI();
            }
        }

        public void UpdateUI()
        {
            // Notifications are posted to the main thread, so this can be called from async
            // continuations and MessagingCenter callbacks.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged("IsLogin");
                OnPropertyChanged("SelfUser");
                OnPropertyChanged("DisplayName");
                OnPropertyChanged("Currentuser");
            });
        }

        private async Task CallCll()
        {
            PhoneDialer.Open("03001234567");
        }

        private async Task WalletCll()
        {
            try
            {
                // Connectivity is checked before login, so an offline user gets the internet alert
                // even when signed out; any exception, including one from navigation, ends in a
                // generic alert.
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null)
                    {
                        await NavigationService.NavigateToAsync<BlueCardViewModel>();
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Please login to get your blue card details", "OK");
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are connected to Internet", "OK");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        private async Task MergeCll()
        {
            try
            {
                if (IsConnected)
                {
                    // Merging needs a user with at least one patient, not just a signed-in user.
                    if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
                    {
                        await NavigationService.NavigateToAsync<MergeViewModel>();
                    }
                    else
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Please login to merge family members", "OK");
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are connected to Internet", "OK");
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        private async Task Aboutus()
        {
            // Navigates with no login or connectivity check, and ManageFamily below does the same.
            await NavigationService.NavigateToAsync<WebControlViewModel>();
        }

        private async Task ManageFamily()
        {
            await NavigationService.NavigateToAsync<ManageFamilyViewModel>();
        }

        private async Task SocialTap(string icon)
        {
            try
            {
                // The spinner is shown for every icon value. The finally block hides it even when
                // opening the app throws, and the exception is then rethrown to the caller.
                UserDialogs.Instance.ShowLoading();
                if (DeviceInfo.Platform == DeviceInfo.Platform)
                {
                    // Icon names are matched exactly and in lowercase; any other value, null
                    // included, opens nothing.
                    if (icon == "facebook")
                    {
                        // An empty string is passed as the message, and the Apps value selects the
                        // target.
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Facebbook);
                    }
                    else if (icon == "twitter")
                    {
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Twitter);
                    }
                    else if (icon == "instagram")
                    {
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Instagram);
                    }
                    else if (icon == "linkedin")
                    {
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Linkedin);
                    }
                    else if (icon == "youtube")
                    {
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Youtube);
                    }
                }
                else
                {
                    if (icon == "facebook")
                    {
                        DependencyService.Get<Services.WhatsApp.ISocialMedia>().OpenFacebook();
                    }
                    else if (icon == "twitter")
                    {
                        DependencyService.Get<Services.WhatsApp.ISocialMedia>().OpenTwitterProfile();
                    }
                    else if (icon == "instagram")
                    {
                        DependencyService.Get<Services.WhatsApp.ISocialMedia>().OpenInstagramProfile();
                    }
                    else if (icon == "linkedin")
                    {
                        DependencyService.Get<Services.WhatsApp.ISocialMedia>().OpenLinkedInProfile();
                    }
                    else if (icon == "youtube")
                    {
                        await _whatsAppChat.OpenWhatsApp(string.Empty, Apps.Youtube);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion
    }
}
