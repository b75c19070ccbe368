/*
 * Base view model that drives login by mobile number and OTP, patient sign-up and a shared test
 * cart through Rg popup pages. Each popup gets this instance as its BindingContext, so its buttons
 * bind back to the commands declared here. Services are resolved from ViewModelLocator in the
 * constructor, and the current user, cart, test list and family data live on the Root.Instance
 * singleton that derived view models share. Login stores a Login record and opens the OTP popup,
 * and AuthenticateUser checks the typed code against that record before making it the current
 * user. Sign-up appends the created patient to the current user, and the cart commands add or
 * remove entries keyed by test and patient and republish CartCount.
 */
using IPatient.Models;
using IPatient.Models.Enums;
using IPatient.Models.LookUps;
using IPatient.Models.Navigation;
using IPatient.Models.Patient;
using IPatient.Services.BO;
using IPatient.Services.Dependency;
using IPatient.Services.Dialog;
using IPatient.Services.Navigation;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.Services.WhatsApp;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using IPatient.Models.Auth;
using IPatient.Models.Arguments;
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace IPatient.ViewModels.Base
{
    /// <summary>
    /// Popups bind to this instance, so the typed number, OTP, sign-up form and login record belong
    /// to whichever derived view model opened them.
    /// </summary>
    public class ViewModelBase : BaseViewModel
    {
        /// <summary>
        /// These three services are resolved once in the constructor and shared by all the commands
        /// below.
        /// </summary>
        protected readonly IDialogService DialogService;
        protected readonly INavigationService NavigationService;
        protected readonly IUserService UserService;

        /// <summary>
        /// Backing fields for the bound number and OTP; ClosePrompt and CancelOTP reset both to
        /// empty.
        /// </summary>
        string userMobileNumber, userMobileOTP;
        LookUp selectedGender;
        /// <summary>
        /// Form model bound by the Signup popup; ShowSignupDialog replaces it with a fresh instance
        /// each time the form opens.
        /// </summary>
        PatientInfo signup = new PatientInfo();
        int cartCount;

        /// <summary>
        /// Each command property builds a new command object on every get; the parameterless
        /// ClosePrompt only pops the top popup.
        /// </summary>
        public IAsyncCommand CancelLoginCommand => new AsyncCommand(ClosePrompt);
        public IAsyncCommand LoginCommand => new AsyncCommand(Login);
        public ICommand OpenSignupCommand => new Xamarin.Forms.Command(ShowSignupDialog);
        public IAsyncCommand SignupCommand => new AsyncCommand(PatientSignup);
        public IAsyncCommand AuthOTPCommand => new AsyncCommand(AuthenticateUser);
        public IAsyncCommand CancelOTPCommand => new AsyncCommand(CancelOTP);
        /// <summary>
        /// Resend and call share ResendCallOTP, and the flag is passed through as isCallOTP to the
        /// web service.
        /// </summary>
        public IAsyncCommand ResendOTPCommand => new AsyncCommand(() => ResendCallOTP(false));
        public IAsyncCommand CallOTPCommand => new AsyncCommand(() => ResendCallOTP(true));
        /// <summary>
        /// The popup supplies the prompt type string as the command parameter; "sucess" and "error"
        /// also navigate to main tab 0.
        /// </summary>
        public IAsyncCommand<string> PromptOkCommand => new AsyncCommand<string>(c => ClosePrompt(c));
        /// <summary>
        /// Accepts either one Cart or an IEnumerable&lt;Cart&gt;, but only when a user is logged in
        /// with at least one patient; otherwise an alert asks the user to log in.
        /// </summary>
        public ICommand AddToCartCommand => new Xamarin.Forms.Command(param =>
        {
            if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
            {
                // The cart collection is created on first use so the first add has a list to go
                // into.
                if (Root.Instance.Cart == null)
                {
                    Root.Instance.Cart = new System.Collections.ObjectModel.ObservableCollection<Models.Cart>();
                }

                if (param is Cart)
                {
                    Cart item = param as Cart;
                    // A single item is added on the main thread because the ObservableCollection
                    // is bound to the UI.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // An entry counts as a duplicate only when both Test.ID and
                        // Family.PatientID match, so one test booked for two family members gives
                        // two entries, but the same test added twice for one member stays one
                        // entry.
                        if (Root.Instance.Cart.FirstOrDefault(t => t.Test.ID == item.Test.ID && t.Family.PatientID == item.Family.PatientID) == null)
                        {
                            Root.Instance.Cart.Add(item);
                        }
                        CartCount = Root.Instance.Cart.Count;
                    });
                }

                if (param is IEnumerable<Cart>)
                {
                    foreach (Cart item in (param as IEnumerable<Cart>))
                    {
                        if (Root.Instance.Cart.FirstOrDefault(t => t.Test.ID == item.Test.ID && t.Family.PatientID == item.Family.PatientID) == null)
                        {
                            Root.Instance.Cart.Add(item);
                        }
                    }
                }

                // The setter already raises CartCount, and the next line raises it a second time.
                CartCount = Root.Instance.Cart.Count;
                OnPropertyChanged("CartCount");
            }
            else
            {
                Application.Current.MainPage.DisplayAlert("Alert", "Please login to add test", "OK");
            }
        });

        public ICommand ViewCartCommand => new Xamarin.Forms.Command(async () => await NavigationService.NavigateToAsync<CartViewModel>());
        /// <summary>
        /// The whole removal runs on the main thread; each item is matched by test ID and patient
        /// ID, and items that are not in the cart are skipped.
        /// </summary>
        public ICommand RemoveCartCommand => new Xamarin.Forms.Command(async a =>
       {
           Device.BeginInvokeOnMainThread(() =>
           {
               if (a is IEnumerable<Cart>)
               {
                   foreach (Cart item in (a as IEnumerable<Cart>))
                   {
                       var test = Root.Instance.Cart.FirstOrDefault(t => t.Test.ID == item.Test.ID && t.Family.PatientID == item.Family.PatientID);
                       if (test != null)
                       {
                           Root.Instance.Cart.Remove(test);
                       }
                   }
               }
               else
               {
                   // The else branch treats the parameter as a single Cart.
                   Cart item = a as Cart;
                   if (Root.Instance.Cart.FirstOrDefault(t => t.Test.ID == item.Test.ID && t.Family.PatientID == item.Family.PatientID) != null)
                   {
                       Root.Instance.Cart.Remove(item);
                   }
               }

               // The count is recomputed after removal so badges bound to CartCount refresh.
               CartCount = Root.Instance.Cart.Count;
               OnPropertyChanged("CartCount");
           });
       });

        /// <summary>
        /// The keyword is passed along to SearchTest, which only uses it when it calls itself again
        /// after a retry.
        /// </summary>
        public ICommand SearchCommand => new Xamarin.Forms.Command(async c => await SearchTest(c));
        public string UserMobileNumber { get => userMobileNumber; set => SetProperty(ref userMobileNumber, value); }
        public string UserMobileOTP { get => userMobileOTP; set => SetProperty(ref userMobileOTP, value); }
        public Models.Patient.Login login { get; set; }

        /// <summary>
        /// Services come from the static TinyIoC container rather than constructor parameters, so
        /// derived view models can be registered with a plain Register&lt;T&gt;().
        /// </summary>
        public ViewModelBase()
        {
            DialogService = ViewModelLocator.Resolve<IDialogService>();
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
            UserService = ViewModelLocator.Resolve<IUserService>();
        }

        /// <summary>
        /// Subscribes to Root's "CartCount" message so the bound count refreshes when Root
        /// publishes a change; an override that skips base loses this subscription.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            MessagingCenter.Subscribe<Root>(this, "CartCount", a =>
            {
                OnPropertyChanged("CartCount");
            });
            return Task.FromResult(false);
        }

        /// <summary>
        /// Opens the test list when Root already holds tests. Otherwise it offers Retry, reloads
        /// the rate list through the container's HomeViewModel and calls itself again to re-check.
        /// Cancel just returns, and the loading spinner is hidden in every path.
        /// </summary>
        private async Task SearchTest(object keyword)
        {
            try
            {
                if (Root.Instance.Tests != null && Root.Instance.Tests.Any())
                {
                    await NavigationService.NavigateToAsync<TestViewModel>();
                }
                else
                {
                    var answer = await Application.Current.MainPage.DisplayAlert("Alert", "Not able to get test. Please make sure you are connected to Internet.", "Retry", "Cancel");
                    if (answer)
                    {
                        UserDialogs.Instance.ShowLoading();
                        await ViewModelLocator.Resolve<HomeViewModel>().GetStandardTestRateList();
                        UserDialogs.Instance.HideLoading();
                        SearchTest(keyword);
                    }
                }
            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// True only for NetworkAccess.Internet; ConstrainedInternet, Local, None and Unknown all
        /// count as offline.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet) return true;
                return false;
            }
        }

        /// <summary>
        /// Never returns null: an empty list comes back when Root has no family members.
        /// </summary>
        public List<Family> FamilyList
        {
            get
            {
                if (Root.Instance.FamilyMembers != null && Root.Instance.FamilyMembers.Any())
                {
                    return Root.Instance.FamilyMembers;
                }
                return new List<Family>();
            }
        }

        public PatientInfo Signup
        {
            get => this.signup;
            set
            {
                signup = value;
                OnPropertyChanged("Signup");
            }
        }

        public List<LookUp> Gender
        {
            get
            {
                return Root.Instance.GetGenders();
            }
        }

        /// <summary>
        /// Raises no change notification; the sign-up picker writes it and PatientSignup reads it.
        /// </summary>
        public LookUp SelectedGender
        {
            get => selectedGender;
            set
            {
                selectedGender = value;
            }
        }

        public int CartCount { get => cartCount; set { cartCount = value; OnPropertyChanged("CartCount"); } }

        /// <summary>
        /// Shows a Required prompt and returns before any loading spinner when first name, last
        /// name, mobile, FHName or a named gender is missing. Sex is the selected gender's ID
        /// converted to a byte, and success requires a non-null PatientNumber in the response. With
        /// a logged-in user, the new patient gets a FullName, is appended and saved, "UserAdded" is
        /// sent and the device is re-registered. In both success cases the sign-up popup is popped
        /// and a success prompt is shown.
        /// </summary>
        public async Task PatientSignup()
        {
            try
            {

                if (string.IsNullOrEmpty(signup.FirstName) || string.IsNullOrEmpty(signup.LastName) || string.IsNullOrEmpty(signup.Mobile) || string.IsNullOrEmpty(signup.FHName) || SelectedGender == null || string.IsNullOrEmpty(SelectedGender.Name))
                {
                    var masg = "All fields are required";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(masg, PropmptType.Required) { BindingContext = this }, true);
                    return;
                }
                if (IsConnected)
                {
                    UserDialogs.Instance.ShowLoading();
                    signup.Sex = Convert.ToByte(selectedGender.ID);
                    var _webService = ViewModelLocator.Resolve<IWebServices>();
                    PatientInfo result = await _webService.PatientSignup(Signup);
                    if (result != null && result.PatientNumber != null)
                    {
                        if (Root.Instance.Currentuser != null)
                        {
                            var _userService = ViewModelLocator.Resolve<IUserService>();
                            // FullName is built as first name, a space, then last name, e.g. "Ann"
                            // and "Lee" give "Ann Lee".
                            result.FullName = result.FirstName + " " + result.LastName;
                            Root.Instance.Currentuser.Patients.Add(result);
                            await _userService.AddUser(Root.Instance.Currentuser);
                            OnPropertyChanged("Currentuser");
                            MessagingCenter.Send(this, "UserAdded");
                            _webService.RegisterDevice();
                        }
                        await PopupNavigation.Instance.PopAsync();
                        var msg = "User successfully added.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                    }
                    else
                    {
                        var msg = "Not able to sign-up. Please try again later.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Error) { BindingContext = this }, true);
                    }
                }
                else
                {
                    var msg = "Please make sure you are connected to Internet.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Error) { BindingContext = this }, true);
                }


            }
            catch (Exception ex)
            {
                // The spinner is hidden before the error popup is pushed so it does not sit over
                // the message.
                UserDialogs.Instance.HideLoading();
                var msg = "Not able to sign-up. Please try again later.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Error) { BindingContext = this }, true);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Pops the login popup first, so every outcome below pushes a new popup. The number must
        /// be non-blank and exactly 11 characters, so a 10-character entry gets "Please enter valid
        /// number". The response is stored in the login field, which AuthenticateUser and
        /// ResendCallOTP read later.
        /// </summary>
        public async Task Login()
        {
            try
            {
                var _webService = ViewModelLocator.Resolve<IWebServices>();
                DeviceRegisterationArgument args = new DeviceRegisterationArgument();
                await PopupNavigation.Instance.PopAsync();

                if (IsConnected)
                {
                    if (!string.IsNullOrWhiteSpace(UserMobileNumber) && UserMobileNumber.Length == 11)
                    {
                        UserDialogs.Instance.ShowLoading();
                        args.MobileNo = this.UserMobileNumber;
                        args.IsLogin = false;
                        login = await _webService.PatientLogin(args);
                        UserDialogs.Instance.HideLoading();
                        if (login != null && login.Patients.Any())
                        {
                            // The OTP is cleared so the OTP popup opens with an empty field.
                            UserMobileOTP = string.Empty;
                            await PopupNavigation.Instance.PushAsync(new OTPAuthenticate() { BindingContext = this }, true);
                        }
                        else
                        {
                            // For an unregistered number the prompt is shown and popped, then the
                            // sign-up form opens with the typed number filled in when no user is
                            // logged in.
                            var msg = "Given number is not registered.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                            await PopupNavigation.Instance.PopAsync();
                            ShowSignupDialog();
                        }
                    }
                    else
                    {
                        var msg = "Please enter valid number";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Required) { BindingContext = this }, true);
                    }
                }
                else
                {
                    var msg = "Please make sure you are connected to internet.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                }

            }
            catch (Exception ex)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            finally
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Resets the form each time it opens. The mobile comes from the current user's first
        /// patient, or failing that from the number typed at login, and the date of birth defaults
        /// to now. The backing fields are assigned directly, so no Signup notification fires; the
        /// new popup binds to the fresh object.
        /// </summary>
        public async void ShowSignupDialog()
        {
            signup = new PatientInfo();
            selectedGender = null;
            if (Root.Instance.Currentuser != null)
            {
                signup.Mobile = Root.Instance.Currentuser.Patients?.FirstOrDefault()?.Mobile;
            }
            else if (!string.IsNullOrEmpty(userMobileNumber))
            {
                signup.Mobile = userMobileNumber;
            }
            signup.DateOfBirth = DateTime.Now;
            await PopupNavigation.Instance.PushAsync(new Signup() { BindingContext = this }, true);
        }

        /// <summary>
        /// Clears both inputs whatever the prompt type, then leaves to the main page only for
        /// success or error prompts.
        /// </summary>
        private async Task ClosePrompt(string propmtype)
        {
            await PopupNavigation.Instance.PopAsync();
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            switch (propmtype)
            {
                case "sucess":
                case "error":
                    await NavigationService.NavigateToExternal<UpdatedMainViewModel>(new TabParameter() { TabIndex = 0 });
                    break;
                default:
                    break;
            }
        }
        private async Task ClosePrompt() => await PopupNavigation.Instance.PopAsync();

        /// <summary>
        /// Requires login to have been set by Login. The expected code is the decimal text of
        /// AuthenticationCode minus 9999, e.g. a code of 15000 expects "5001". On a match the OTP
        /// popup is popped, the login is saved and becomes the current user, SignInUserName is
        /// refreshed, App.IsLogin is set to "True" and the device is registered. On a mismatch the
        /// input is cleared and a prompt is pushed over the still-open OTP popup.
        /// </summary>
        public async Task AuthenticateUser()
        {
            if (!string.IsNullOrWhiteSpace(UserMobileOTP) && UserMobileOTP.Equals($"{this.login.AuthenticationCode - 9999}"))
            {
                await PopupNavigation.Instance.PopAsync();
                await this.UserService.AddUser(this.login);
                Root.Instance.Currentuser = login;
                this.OnPropertyChanged("SignInUserName");
                App.IsLogin = "True";
                var webService = ViewModelLocator.Resolve<IWebServices>();
                webService.RegisterDevice();
            }
            else
            {
                this.UserMobileOTP = string.Empty;
                var msg = "OTP is not correct.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
            }
        }

        /// <summary>
        /// Does nothing unless a login with patients exists. It uses the first patient that has a
        /// mobile number; when none has one, nothing is shown. A non-zero returned code replaces
        /// AuthenticationCode, so the next AuthenticateUser call checks against the new code, while
        /// a null or zero result shows an error prompt.
        /// </summary>
        public async Task ResendCallOTP(bool isCallOTP = false)
        {
            if (login != null && login.Patients.Any())
            {
                try
                {
                    UserDialogs.Instance.ShowLoading();
                    var _webService = ViewModelLocator.Resolve<IWebServices>();
                    DeviceRegisterationArgument args = new DeviceRegisterationArgument();
                    PatientInfo patient = login.Patients.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t.Mobile));
                    if (patient != null)
                    {
                        if (IsConnected)
                        {
                            args.MobileNo = patient.Mobile;
                            var reAuth = await _webService.ReauthennicateOTP(args, isCallOTP);
                            if (reAuth != null && reAuth.Code != 0)
                                login.AuthenticationCode = reAuth.Code;
                            else
                            {
                                var msg = "Something went wrong. Please try again later";
                                await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                            }
                        }
                        else
                        {
                            var msg = "Please make sure you are connected to internet.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    var msg = "Something went wrong. Please try again later";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(msg, PropmptType.Prompt) { BindingContext = this }, true);
                }
                finally
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
            }
        }

        /// <summary>
        /// Clears both inputs so a later login starts empty, then closes the OTP popup.
        /// </summary>
        private async Task CancelOTP()
        {
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Prefers the full name of the patient whose FamilyRelation equals the numeric text of
        /// Relations.Self. With no such patient it returns a mobile number: the only patient's, or
        /// when self is marked available the FamilyID 0 patient's (else the first's), or otherwise
        /// the first patient's. It is empty when nobody is logged in.
        /// </summary>
        public string SignInUserName
        {
            get
            {
                var user = Root.Instance.Currentuser;
                if (user != null && user.Patients.Any())
                {
                    var patient = user.Patients.FirstOrDefault(t => t.FamilyRelation == string.Format("{0}", (int)Relations.Self));
                    if (patient != null)
                    {
                        return patient.FirstName + " " + patient.LastName;
                    }
                    else
                    {
                        if (user.Patients.Count == 1)
                        {
                            return user.Patients.FirstOrDefault().Mobile;
                        }
                        else
                        {
                            if (user.IsSelfAvailble)
                            {
                                return (user.Patients.FirstOrDefault(t => t.FamilyID == 0) ?? user.Patients.FirstOrDefault()).Mobile;
                            }
                            else
                            {
                                return user.Patients.FirstOrDefault().Mobile;
                            }
                        }
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

    }
}
