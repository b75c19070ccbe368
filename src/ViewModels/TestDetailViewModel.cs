/*
 * Shows one Test passed in as navigation data and offers a way on from it to choosing a family
 * member. InitializeAsync copies the cart count from Root.Instance and takes the test only if the
 * data is a Test. The work is wrapped in a loading dialog that is hidden in finally.
 * ViewFamilyCommand opens a family popup when family members are loaded. Otherwise it opens a
 * login popup bound to this view model, with the mobile and OTP fields cleared.
 */
using IPatient.Models.Tests;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace IPatient.ViewModels
{
    public class TestDetailViewModel : ViewModelBase
    {
        IWebServices _webService;
        Test selectedTest;

        public ICommand ViewFamilyCommand => new AsyncCommand<Test>(async (a) => await NavigateToFamilyView(a));

        public TestDetailViewModel(IWebServices web)
        {
            _webService = web;
        }
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            CartCount = Root.Instance.Cart.Count;
            OnPropertyChanged(nameof(CartCount));
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
            try
            {
                // Any other navigation data, including null, leaves SelectedTest at its previous
                // value.
                if (navigationData is Test)
                {
                    SelectedTest = navigationData as Test;
                }
            }
            catch (Exception ex)
            {
            }
            finally { Acr.UserDialogs.UserDialogs.Instance.HideLoading(); 
            IsBusy = false;
            }
        }

        public Test SelectedTest { get => selectedTest; set {  selectedTest = value; OnPropertyChanged(nameof(SelectedTest)); } }

        async Task NavigateToFamilyView(object selectedTest)
        {
            // A null parameter does nothing. A non-Test object reaches FamilyPopup as null through
            // the as cast.
            if (selectedTest != null)
            {
                if (Root.Instance.FamilyMembers != null && Root.Instance.FamilyMembers.Any())
                {
                    await PopupNavigation.Instance.PushAsync(new FamilyPopup(this, selectedTest as Test));
                }
                else
                {
                    // Both fields are cleared before Login is shown, so the popup, bound to this
                    // instance, opens blank.
                    UserMobileNumber = string.Empty;
                    UserMobileOTP = string.Empty;
                    await PopupNavigation.Instance.PushAsync(new Login() { BindingContext = this });
                }
            }
        }
    }
}
