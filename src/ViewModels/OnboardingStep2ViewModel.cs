/*
 * Checks storage read permission and then storage write permission, requesting each one that is
 * not already granted. It then goes to OnboardingStep3ViewModel with the command parameter as
 * navigation data.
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
    public class OnboardingStep2ViewModel : ViewModelBase

    {
        public ICommand NavigateToNext => new Command(async (a) => await CheckPermission(a));

        public override Task InitializeAsync(object navigationData)
        {

            IsBusy = true;
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }

        async Task CheckPermission(object a)
        {
            // The checks run one after the other, so at most two request prompts appear, with read
            // first. The results of the requests are not inspected, and navigation follows in
            // every case.
            var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (status != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            var status2 = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status2 != PermissionStatus.Granted)
            {
                await Permissions.RequestAsync<Permissions.StorageWrite>();
            }
            await NavigationService.NavigateToAsync<OnboardingStep3ViewModel>(a);

        }
        
        public OnboardingStep2ViewModel()
        {

        }
        
    }
}
