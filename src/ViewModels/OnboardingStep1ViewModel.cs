/*
 * Asks for camera permission when it is not already granted, then always moves to
 * OnboardingStep2ViewModel.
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
using Acr.UserDialogs;
using System.Net.Http;
using Newtonsoft.Json;
using MvvmHelpers;

namespace IPatient.ViewModels
{
    public class OnboardingStep1ViewModel : ViewModelBase

    {
        public ICommand NavigateToNext => new Command(async (a) => await CheckPermission());

        public override Task InitializeAsync(object navigationData)
        {

            IsBusy = true;
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }

        async Task CheckPermission()
        {
            // The request dialog appears only when the current status is anything other than
            // Granted.
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.Camera>();
            }
        
                // This line is reached whether the permission was granted, denied or already held,
                // because the result of the request is never checked.
                await NavigationService.NavigateToAsync<OnboardingStep2ViewModel>();

        }
        public OnboardingStep1ViewModel()
        {

        }
    }
}
