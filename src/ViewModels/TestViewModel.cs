/*
 * Lists tests for browsing and searching. The starting list is one passed as navigation data or,
 * when none is passed, the whole Root.Instance.Tests catalogue. TestList is what the view shows,
 * while AllTests holds the full catalogue, so a search looks across every test and not only the
 * current list. Each change to SearchTestText filters once the text is longer than two characters.
 * Selecting a test navigates to TestDetailViewModel with it. The family command opens either a
 * family popup or a login popup, depending on whether family members are loaded.
 */
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using IPatient.Models.Tests;
using MvvmHelpers.Commands;
using Badge = Syncfusion.SfBadgeView.XForms.Badge;
using BadgePosition = Syncfusion.SfBadgeView.XForms.BadgePosition;

namespace IPatient.ViewModels
{
    public class TestViewModel : ViewModelBase
    {
        IWebServices _webService;

        private List<Test> AllTests;
        private List<Test> testList;

        public ICommand SettingsCommand => new AsyncCommand(async () => await SettingsAsync());
        public ICommand ViewDetailCommand => new AsyncCommand<object>(async (a) => await NavigateToDetail(a));
        public ICommand ViewFamilyCommand => new AsyncCommand<Test>(async (a) => await NavigateToFamilyView(a));

        public TestViewModel(IWebServices web)
        {
            _webService = web;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            CartCount = Root.Instance.Cart.Count;
            OnPropertyChanged(nameof(CartCount));
            if (navigationData != null)
            {
                if (navigationData is List<Test>)
                {
                    // A copy is taken so later replacement of TestList leaves the caller's list
                    // alone. Non-null data that is not a List<Test> leaves TestList unchanged.
                    TestList = new List<Test>(navigationData as List<Test>);
                }
            }
            else
            {
                TestList = new List<Test>(Root.Instance.Tests);
            }

            // AllTests is set after TestList on every path, so search always filters the full
            // catalogue.
            AllTests = Root.Instance.Tests;
            IsBusy = false;
        }

        private async Task SettingsAsync()
        {
            // Navigates to another TestViewModel with no data, so that instance shows the full
            // catalogue.
            await NavigationService.NavigateToAsync<TestViewModel>();
        }

        public List<Test> TestList { get => testList; set { testList = value; OnPropertyChanged(); } }

        private string searchTestText;
        public string SearchTestText
        {
            get => searchTestText;
            // The search runs after SetProperty on every assignment, so each keystroke bound to
            // this property refilters the list.
            set { SetProperty(ref searchTestText, value); SearchTest(searchTestText); }
        }

        private void SearchTest(string keyword)
        {
            // Example: "ab" or blank text does nothing and TestList keeps its last result, so
            // emptying the box leaves that result in place. "abc" filters.
            if (!string.IsNullOrWhiteSpace(searchTestText) && searchTestText.Length > 2)
            {
                // Matching is a case-insensitive substring test on Name. For example, "glu"
                // matches any name containing "Glu" in any case.
                var Tests = AllTests?.Where(c => c.Name.ToLower().Contains(keyword.ToLower())).ToList();
                if (Tests != null && Tests.Any())
                {
                    TestList = Tests;
                    OnPropertyChanged(nameof(TestList));
                }
                else
                {

                    // When nothing matches, the list is emptied and a toast quotes the typed text,
                    // instead of the previous results being kept.
                    TestList = new List<Test>();
                    Acr.UserDialogs.UserDialogs.Instance.Toast($"No test found with the name '{keyword}'");
                }
            }
        }

        async Task NavigateToDetail(object selectedTest)
        {
            if (selectedTest != null)
            {
                await NavigationService.NavigateToAsync<TestDetailViewModel>(selectedTest);
            }
        }
        /// <summary>
        /// Same choice as in TestDetailViewModel. A non-empty FamilyMembers opens FamilyPopup for
        /// the test; otherwise Login opens bound to this view model with the mobile and OTP fields
        /// cleared.
        /// </summary>
        async Task NavigateToFamilyView(object selectedTest)
        {
            if (selectedTest != null)
            {
                if (Root.Instance.FamilyMembers != null && Root.Instance.FamilyMembers.Any())
                {
                    await PopupNavigation.Instance.PushAsync(new FamilyPopup(this, selectedTest as Test));
                }
                else
                {
                    UserMobileNumber = string.Empty;
                    UserMobileOTP = string.Empty;
                    await PopupNavigation.Instance.PushAsync(new Login() { BindingContext = this });
                }
            }
        }
    }
}
