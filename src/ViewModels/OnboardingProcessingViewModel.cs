/*
 * Records in the app's persisted property store that onboarding is finished, then moves on to
 * OnboardingDoneViewModel after a short pause. InitializeAsync starts this work without awaiting
 * it, so base initialization returns while the save, delay and navigation are still running.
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
    public class OnboardingProcessingViewModel : ViewModelBase

    {
        public ICommand NavigateToNext => new Command(async () => await Procressing());
        public override Task InitializeAsync(object navigationData)
        {

            Procressing();
            return   base.InitializeAsync(navigationData);
        }

        private async Task Procressing()
        {

            // The flag is set and saved before the navigation starts, so it is persisted even if
            // the next screen fails to load.
            Application.Current.Properties["onboardingcompleted"] = true;
            await Application.Current.SavePropertiesAsync();
            await Task.Delay(300);
            await NavigationService.NavigateToAsync<OnboardingDoneViewModel>(null);
        }

        public OnboardingProcessingViewModel()
        {

        }
    }
}
