/*
 * Backs the main shell: on initialization it can switch to a requested tab by broadcasting the tab
 * index, and the floating action button opens the web page view model when online or shows a
 * prompt popup when not.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using IPatient.ViewModels.Base;
using IPatient.Models.Navigation;
using IPatient.Resources;
using IPatient.Models.Enums;
using Rg.Plugins.Popup.Services;
using IPatient.Views.PopUps;

namespace IPatient.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {

        }
        public ICommand FabIconCommand => new Command(async () => await Aboutus());

        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;
                // Only TabParameter data sends the ChangeTab message with its index; any other
                // navigationData, null included, goes straight to the base initialization.
                if (navigationData is TabParameter tab)
                {
                    MessagingCenter.Send(this, "ChangeTab", tab.TabIndex);
                }
                return base.InitializeAsync(navigationData);
            }
            catch (Exception ex)
            {
                return base.InitializeAsync(navigationData);
            }
        }

        /// <summary>
        /// When offline, the prompt popup is bound to this view model and no navigation happens.
        /// </summary>
        async Task Aboutus() {
            if (IsConnected)
            {
                await NavigationService.NavigateToAsync<WebControlViewModel>();
            }
            else {
                string message = $"Please make sure you are connected to internet.";

                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this }, true);
            }
        }
    }
}
