/*
 * Backs the services screen: it lists the signed-in user's patients that have at least one case
 * and opens a chosen patient's cases. The Currentuser list is a filtered copy that PopuateUsers
 * builds from Root.Instance.Currentuser, rebuilt on InitializeAsync and on every 'userupdated'
 * message from Root. RefreshPatients logs in again with the stored mobile number and replaces the
 * user in UserService and Root. ViewCase fetches one patient's reports and navigates to
 * CaseViewModel when cases exist. Failures appear as PromptMessage popups or alerts, and
 * exceptions in the handlers are caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IPatient.Models;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using IPatient.Models.Patient;
using IPatient.Models.Report;
using IPatient.Services.BO;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class ServicesViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// The web service
        /// </summary>
        IWebServices _webService;

        /// <summary>
        /// Gets the profile login command.
        /// </summary>
        /// <value>
        /// The profile login command.
        /// </value>
        public IAsyncCommand ProfileLoginCommand
        {
            get
            {
                // Each read returns a new MvvmHelpers AsyncCommand; the command properties below
                // follow the same pattern.
                return new AsyncCommand(Profilelogin);
            }
        }

        /// <summary>
        /// Refreshes the patients command.
        /// </summary>
        public IAsyncCommand RefreshPatientsCommand
        {
            get
            {
                return new AsyncCommand(RefreshPatients);
            }
        }

        public IAsyncCommand<PatientInfo> ViewCaseCommand
        {
            get
            {
                // The bound PatientInfo is passed straight to ViewCase.
                return new AsyncCommand<PatientInfo>((a) => ViewCase(a));
            }
        }

        public ICommand MergeCllCommand
        {
            get
            {
                return new AsyncCommand(MergeCll);
            }
        }
        /// <summary>
        /// Backing field for Currentuser; it is null when Root has no user or no patient list.
        /// </summary>
        private List<PatientInfo> currentuser;
        #endregion

        #region (De)Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ServicesViewModel"/> class.
        /// </summary>
        /// <param name="webServices">The web services.</param>
        public ServicesViewModel(IWebServices webServices)
        {
            _webService = webServices;
            // Keeps the filtered patient list in step with Root whenever a Root sender publishes
            // 'userupdated'.
            MessagingCenter.Subscribe<Root>(this, "userupdated", (a) => { PopuateUsers(); });
        }
        #endregion

        #region Method Overrides
        /// <summary>
        /// Initialize with this view model as navigation data
        /// </summary>
        /// <param name="navigationData">Data passed in to view model.</param>
        /// <returns></returns>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // RefreshPatients is started without await, so PopuateUsers below filters the patients
            // already in Root and IsBusy is cleared before the refresh finishes.
            RefreshPatients();
            PopuateUsers();
            IsBusy = false;

        }
        async void  PopuateUsers()
        {
            // Only patients with CaseCount above zero are kept, so counts of 0, 2 and 1 give a
            // list of the last two.
            Currentuser = Root.Instance.Currentuser?.Patients?.Where(t => t.CaseCount > 0).ToList();
            // IsLogin is raised too, since it also reads Root.
            OnPropertyChanged("IsLogin");
            OnPropertyChanged("Currentuser");
        }
        #endregion
        /// <summary>
        /// Gets a value indicating whether this instance is login.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is login; otherwise, <c>false</c>.
        /// </value>
        public bool IsLogin
        {
            get
            {
                return Root.Instance.IsLogin;
            }
        }

        public void UpdateUI()
        {
            // Notifications are posted to the main thread; unlike PopuateUsers, this does not
            // rebuild the list.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged("IsLogin");
                OnPropertyChanged("Currentuser");
            });
        }
        public List<PatientInfo> Currentuser
        {
            get
            {
                return currentuser;
            }
            set
            {
                SetProperty(ref currentuser, value);
            }
        }

        #region Methods
        private async Task RefreshPatients()
        {
            try
            {
                // The spinner shown here is hidden in finally on every path, including the return
                // from the catch.
                UserDialogs.Instance.ShowLoading();
                // Checks run in order, login first and then connectivity, and each failure shows
                // its own prompt.
                if (IsLogin)
                {
                    if (IsConnected)
                    {
                        // IWebServices is resolved from the locator again instead of using
                        // _webService. The mobile number comes from the first patient; an empty
                        // patient list makes this throw, and the catch ends the method with no
                        // message.
                        var login = await ViewModelLocator.Resolve<IWebServices>().PatientLogin(new Models.Arguments.DeviceRegisterationArgument()
                        {
                            MobileNo = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile,
                            IsLogin = true,
                        });

                        // A response counts as success only with at least one patient; it is
                        // stored through UserService first and then set as the current user in
                        // Root.
                        if (login!=null && login.Patients.Any())
                        {
                            await UserService.AddUser(login);
                            Root.Instance.Currentuser = login;
                        }
                        else
                        {
                            var message = "Something went wrong. Please try again later.";
                            // PromptMessage popups are bound to this view model.
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });
                        }
                    }
                    else
                    {
                        var message = "Please make sure you are connected to Internet.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });
                    }
                }
                else
                {
                    var message = "Please login first to get patients.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });
                }

            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        private async Task Profilelogin()
        {
            if (IsConnected)
            {
                // The mobile number and OTP are cleared so the login popup starts empty, and
                // ConfigureAwait(true) resumes on the captured context before UpdateUI runs.
                UserMobileNumber = string.Empty;
                UserMobileOTP = string.Empty;
                await PopupNavigation.Instance.PushAsync(new IPatient.Views.PopUps.Login() { BindingContext = this }).ConfigureAwait(true);
                UpdateUI();
            }
            else
            {
                var message = "Please make sure you are connected to Internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });

            }
        }

        private async Task ViewCase(PatientInfo info)
        {
            try
            {
                // Connectivity is checked twice: the spinner appears only after the first check,
                // and the inner else runs only if the connection drops between the checks. A null
                // info throws on info.ID, and the catch swallows it.
                if (IsConnected)
                {
                    UserDialogs.Instance.ShowLoading();
                    if (IsConnected)
                    {
                        var arg = new PatientInfoArgument()
                        {
                            ID = info.ID,
                        };
                        // Reports are requested by patient ID alone.
                        var patientcase = await _webService.PatientReports(arg);

                        // Navigation happens only when the report has a non-empty Cases list, and
                        // the whole report object is passed as navigation data.
                        if (patientcase != null && patientcase.Cases != null && patientcase.Cases.Any())
                        {
                            await NavigationService.NavigateToAsync<CaseViewModel>(patientcase);
                        }
                        else
                        {
                            var message = "No case found.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
                        }
                    }
                    else
                    {
                        var message = "Please make sure you are connected to Internet.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });
                    }
                }
                else
                {
                    var message = "Please make sure you are connected to Internet.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, Models.Enums.PropmptType.Prompt) { BindingContext = this });
                }


            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async Task MergeCll()
        {
            try
            {
                // Connectivity is checked first, then a user with at least one patient; any
                // exception shows a generic alert.
                if (IsConnected)
                {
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
        #endregion
    }
}
