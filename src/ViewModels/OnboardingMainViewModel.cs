/*
 * The only command navigates to OnboardingStep1ViewModel, forwarding the command parameter as
 * navigation data. InitializeAsync sets IsBusy to true, then false, before deferring to the base
 * class.
 */
using System;
using IPatient.Services.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Threading.Tasks;
using System.Windows.Input;
using IPatient.ViewModels.Base;
using IPatient.Services.BO;
using IPatient.Models.Enums;
using Rg.Plugins.Popup.Services;
using Acr.UserDialogs;
using System.Net.Http;
using Newtonsoft.Json;
using MvvmHelpers;

namespace IPatient.ViewModels
{
    public class OnboardingMainViewModel : ViewModelBase

    {
        public ICommand NavigateToNext => new Command(async(a) => await NavigationService.NavigateToAsync<OnboardingStep1ViewModel>(a));

        public override Task InitializeAsync(object navigationData)
        {

            IsBusy = true;
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }
        public OnboardingMainViewModel()
        {

        }
    }
}
