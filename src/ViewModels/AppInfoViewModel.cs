/*
 * On initialization this view model navigates straight on to UpdatedMainViewModel through the
 * navigation service's external navigation, then dismisses any loading indicator. It also exposes
 * a command that opens the download URL held in AppInformationDetail with the platform launcher,
 * and a bindable flag for showing the download button.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IPatient.Helpers;
using IPatient.Models.AppInfo;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class AppInfoViewModel : ViewModelBase
    {
        private readonly IWebServices _webServices;
        private readonly ISettingsService _settingsService;
        bool showDownloadButton;
        AppInformationDetail appInformationDetail;
        /// <summary>
        /// GetAppInfo's task is not awaited, so IsBusy returns to false as soon as navigation has
        /// started, not when it ends.
        /// </summary>
        public override Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            GetAppInfo();
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }

        /// <summary>
        /// Any exception from navigation is swallowed, and the indicator is dismissed on success
        /// and failure alike.
        /// </summary>
        async Task GetAppInfo()
        {
            try
            {
                await NavigationService.NavigateToExternal<UpdatedMainViewModel>();
                return;
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        public AppInfoViewModel(IWebServices webServices, ISettingsService settingsService)
        {
            _webServices = webServices;
            _settingsService = settingsService;
        }


        public ICommand DownloadAppCommand => new Command(DownloadApp);

        /// <summary>
        /// Needs AppInformationDetail to be set with a valid absolute URL; a null detail or URL
        /// throws before the launcher is reached.
        /// </summary>
        private void DownloadApp()
        {
            Launcher.OpenAsync(new Uri(AppInformationDetail.DownloadUrl));
        }


        public bool ShowDownloadButton
        {
            get => showDownloadButton;
            set => SetProperty(ref showDownloadButton, value);
        }

        public AppInformationDetail AppInformationDetail
        {
            get => appInformationDetail;
            set => SetProperty(ref appInformationDetail, value);
        }
    }
}
