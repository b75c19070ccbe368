/*
 * Drives the main screen. On initialization it broadcasts a requested tab index under the
 * ChangeTab message. Its floating button command navigates to WebControlViewModel when a
 * connection is available, or shows a connection prompt popup otherwise. Initialization always
 * finishes by delegating to the base InitializeAsync.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using IPatient.ViewModels.Base;
using IPatient.Models.Patient;
using IPatient.Views;
using IPatient.Services;
using IPatient.Models.Navigation;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using IPatient.Models;
using IPatient.Models.Enums;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Services;

namespace IPatient.ViewModels
{
    public class UpdatedMainViewModel : ViewModelBase
    {
        #region Commands
        public ICommand FabIconCommand
        {
            get
            {
                // A new Command is built on each read of the property.
                return new Command(async () =>
                {
                    await Aboutus();
                });
            }
        }
        #endregion

        #region Methods
        public override Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;
                // The is test already rejects null; only a TabParameter has its TabIndex broadcast
                // under ChangeTab.
                if (navigationData is TabParameter && navigationData != null)
                {
                    MessagingCenter.Send(this, MessageKeys.ChangeTab, (navigationData as TabParameter).TabIndex);
                }
                return base.InitializeAsync(navigationData);
            }
            catch (Exception)
            {
                // Any exception from the broadcast is swallowed and base initialization still
                // runs.
                return base.InitializeAsync(navigationData);
            }
        }

        async Task Aboutus()
        {
            if (IsConnected)
            {
                await NavigationService.NavigateToAsync<WebControlViewModel>();
            }
            else
            {
                var message = "Please make sure you are connected to Internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt)
                { BindingContext = this }, true);
            }
        }
        #endregion

    }
}
