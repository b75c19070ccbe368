/*
 * Requests location-when-in-use permission at most once per view-model instance, then moves to
 * OnboardingProcessingViewModel. Any exception along the way is shown in an alert.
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
    public class OnboardingStep3ViewModel : ViewModelBase

    {
        /// <summary>
        /// Set before the first request, so later taps skip the request even if the user denied it.
        /// </summary>
        bool permissionAsked = false;
        public ICommand NavigateToNext => new Command(async (a) => await CheckPermission());

        public override Task InitializeAsync(object navigationData)
        {

            IsBusy = true;
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }

        async Task CheckPermission()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                // For example, a first tap with status Denied makes the request and then
                // navigates. A second tap on the same instance finds permissionAsked true and only
                // navigates.
                if (status != PermissionStatus.Granted && permissionAsked==false)
                {
                    permissionAsked = true;
                    await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                
                await NavigationService.NavigateToAsync<OnboardingProcessingViewModel>();
            }
            catch(Exception ex)
            {
                // Shows the message of any exception from the permission calls or the navigation.
                // When a permission call throws, no navigation follows.
                await Application.Current.MainPage.DisplayAlert("Alert", ex.Message, "ok");
            }
        }
        public OnboardingStep3ViewModel()
        {

        }

    }
}
