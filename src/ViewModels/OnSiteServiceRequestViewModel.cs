/*
 * Lets the user pick a family member and build a list of tests for an on-site service request.
 * InitializeAsync loads the family members, leaving out those with IsToMerge set, and the test
 * catalogue from Root.Instance. It also subscribes to UserAdded so the member list is reloaded
 * later. Each change to SearchTestText filters the catalogue into TestList, and the add and remove
 * commands edit TestToRequest, matching tests by ID and showing a toast. Choosing a member copies
 * its ID into MailArgument, and PostRequestCommand clears the mobile and OTP fields, then shows an
 * error popup when offline.
 */
using Acr.UserDialogs;
using IPatient.ViewModels.Base;
using IPatient.Services.Web;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IPatient.Models.Patient;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using IPatient.Views.PopUps;
using IPatient.Models.Tests;
using MvvmHelpers;

using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;


using Syncfusion.SfAutoComplete.XForms;

namespace IPatient.ViewModels
{
    public class OnSiteServiceRequestViewModel : ViewModelBase
    {
        private readonly IWebServices _webService;
        bool isFamilyAvailble;
        /// <summary>
        /// These commands are expression-bodied, so every read of a property builds a new command
        /// instance.
        /// </summary>
        public IAsyncCommand PostRequestCommand =>
        new AsyncCommand(PostExternalOrderRequest);
        public IAsyncCommand TestCommand => new AsyncCommand(IntiliseTestPopUp);
        public ICommand AddTestCommand => new AsyncCommand<Test>(c => AddTestToRequest(c));
        public ICommand RemoveTestCommand => new AsyncCommand<Test>(c => RemoveTestFromRequest(c));

        List<PatientInfo> familMembers;
        List<Test> AllTests;
        List<Test> testList;
        ObservableCollection<Test> testToRequest;
        PatientInfo selectedFamilyMember;
        string searchTestText;
        /// <summary>
        /// SelectedFamilyMember writes into this field directly, so if MailArgument is replaced
        /// later, new selections go to the replacement object.
        /// </summary>
        PreVisitRequest mailArgument = new PreVisitRequest();
        public OnSiteServiceRequestViewModel(IWebServices webServices)
        {
            _webService = webServices;
        }
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            IsFamilyAvailble = true;
            // Both the first load and the refresh on UserAdded filter out patients with IsToMerge
            // set.
            FamilMembers = Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).ToList();
            // Raising a change without replacing the object makes bound views re-read the current
            // request.
            OnPropertyChanged(nameof(MailArgument));
            AllTests = Root.Instance.Tests;
            TestList = new List<Test>();
            TestToRequest = new ObservableCollection<Test>();
            SearchTestText = string.Empty;
            Xamarin.Forms.MessagingCenter.Subscribe<ViewModelBase>(this, nameof(MessageKeys.UserAdded), a =>
              {
                  FamilMembers = Root.Instance.Currentuser.Patients.Where(t=>!t.IsToMerge).ToList();
                  this.OnPropertyChanged("familMembers");
              });
            IsBusy = false;


        }
        public bool IsFamilyAvailble
        {
            get => isFamilyAvailble;
            set => SetProperty(ref isFamilyAvailble, value);
        }
        public List<PatientInfo> FamilMembers
        {
            get => familMembers;
            set => SetProperty(ref familMembers, value);
        }
        public List<Test> TestList
        {
            get => testList;
            set
            {
                testList = value;
                OnPropertyChanged(nameof(TestList));
            }
        }

        public ObservableCollection<Test> TestToRequest
        {
            get => testToRequest;
            set
            {
                testToRequest = value;
                OnPropertyChanged(nameof(TestToRequest));
            }
        }
        public PatientInfo SelectedFamilyMember
        {
            get => selectedFamilyMember;
            set
            {
                SetProperty(ref selectedFamilyMember, value);
                // Clearing the selection leaves the previous member's ID in PatientId.
                if (value != null)
                {
                    mailArgument.PatientId = value.ID;
                }

            }
        }

        public string SearchTestText
        {
            get => searchTestText;
            set
            {
                SetProperty(ref searchTestText, value);
                // Every assignment runs a search, including the empty-string resets in
                // InitializeAsync and IntiliseTestPopUp.
                SearchTest(searchTestText);
            }
        }
        void SearchTest(string keyword)
        {
            // Text under three characters is ignored and TestList keeps its last contents, so "ab"
            // changes nothing while "abc" filters.
            if (!string.IsNullOrWhiteSpace(searchTestText) && searchTestText.Length > 2)
            {

                // Both sides are lower-cased, which makes this a case-insensitive substring match:
                // "GLU" finds "Glucose". If AllTests is null, the result is null and the no-match
                // branch runs.
                var Currenttests = AllTests?.Where(c => c.Name.ToLower().Contains(keyword.ToLower()))?.ToList();
                if (Currenttests != null && Currenttests.Any())
                {
                    TestList = Currenttests;
                    OnPropertyChanged(nameof(TestList));

                }
                else
                {
                    TestList = new List<Test>();
                    // When nothing matches, the result list is emptied and the toast shows the
                    // keyword as typed.
                    UserDialogs.Instance.Toast($"No test found with the name '{keyword}'");
                }
            }
        }

        public PreVisitRequest MailArgument
        {
            get => mailArgument;
            set => SetProperty(ref mailArgument, value);
        }
        async Task PostExternalOrderRequest()
        {
            // Both fields are cleared before the connectivity check, so they are reset even when
            // offline.
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            string message = string.Empty;
            if (!IsConnected)
            {
                message = "Please make sure you are connected to Internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error)
                {
                    BindingContext = this,

                });
            }
        }

        async Task IntiliseTestPopUp()
        {
            // Resetting the text triggers SearchTest, which returns at once for empty text, so
            // TestList is cleared on the next line to keep old results out of the popup.
            SearchTestText = string.Empty;
            TestList = new List<Test>();
            // The popup is given this same view model instance.
            await PopupNavigation.Instance.PushAsync(new PopUpTest(this));
        }
        async Task AddTestToRequest(Test selectedTest)
        {
            // A null test, or one whose ID is already in the list, is skipped without a toast.
            if (selectedTest != null && TestToRequest.FirstOrDefault(t => t.ID == selectedTest.ID) == null)
            {
                TestToRequest.Add(selectedTest);
                // ToastConfig defaults are static, so these position and colour settings also
                // apply to every later toast, including the no-match one in SearchTest.
                ToastConfig.DefaultPosition = ToastPosition.Bottom;
                // An alpha of 255 makes the background opaque.
                ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(255,46, 48, 148);
                ToastConfig.DefaultMessageTextColor = Color.White;
                UserDialogs.Instance.Toast("Test Added.");
            }
        }

        async Task RemoveTestFromRequest(Test selectedTest)
        {
            // Null tests and tests whose ID is not in the list are skipped without a toast.
            if (selectedTest != null && TestToRequest.FirstOrDefault(t => t.ID == selectedTest.ID) != null)
            {
                TestToRequest.Remove(selectedTest);
                ToastConfig.DefaultPosition = ToastPosition.Bottom;
                ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(255, 46, 48, 148);
                ToastConfig.DefaultMessageTextColor = Color.White;
                UserDialogs.Instance.Toast("Test Removed.");
            }
        }
    }
}
