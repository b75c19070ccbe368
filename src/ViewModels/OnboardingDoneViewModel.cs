/*
 * Hands the command parameter to NavigationService.NavigateToExternal for UpdatedMainViewModel.
 * InitializeAsync sets IsBusy to true, then false, before deferring to the base class.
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
    public class OnboardingDoneViewModel : ViewModelBase

    {
        /// <summary>
        /// A new Command is built on every read of the property, and its parameter is passed
        /// through unchanged as navigation data.
        /// </summary>
        public ICommand NavigateToNext => new Command(async (a) => await NavigationService.NavigateToExternal<UpdatedMainViewModel>(a));
        
        public override Task InitializeAsync(object navigationData)
        {

            IsBusy = true;
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }
        public OnboardingDoneViewModel()
        {

        }
    }
}
