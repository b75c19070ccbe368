/*
 * Loads the logged-in user's card details from the web service and exposes the card number, point
 * balance and expiry date as bindable properties. InitializeAsync marks the view model busy and
 * starts GetCardInfo without awaiting it. GetCardInfo looks the card up by the mobile number of
 * the user's first patient. When nothing comes back or the call fails, it puts the zero-filled
 * placeholders back. IsBusy stays true until that load finishes.
 */
using IPatient.Helpers;
using IPatient.Models.Cards;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using IPatient.Models.Arguments;
using IPatient.Resources;
using IPatient.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class BlueCardViewModel : ViewModelBase
    {

        #region Private Members
        private readonly IWebServices _webServices;
        private readonly ISettingsService _settingsService;
        public BlueCardViewModel(IWebServices webServices, ISettingsService settingsService)
        {
            _webServices = webServices;
            _settingsService = settingsService;
        }

        /// <summary>
        /// Placeholder values shown before a load completes; GetCardInfo restores these same values
        /// when the service returns null or throws.
        /// </summary>
        string cardNumber = "0000000000000000";
        string pointBalance = "000000";
        DateTime expiryDate = DateTime.Now;
        private BlueCard cardDetail;
        #endregion
        #region Methods
        public override Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            GetCardInfo();
            return base.InitializeAsync(navigationData);
        }

        async Task GetCardInfo()
        {
            try
            {
                // Without a connection or a login no request is made, and the displayed values are
                // left as they were.
                if (IsConnected && Root.Instance.IsLogin)
                {
                    UserDialogs.Instance.ShowLoading();
                    // Requires the current user to have at least one patient; with none,
                    // FirstOrDefault yields null, the Mobile access throws, and the catch below
                    // shows the placeholders.
                    CardDetail = await _webServices.GetBlueCardDetails(new DeviceRegisterationArgument { MobileNo = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile });
                    if (CardDetail != null)
                    {
                        UserDialogs.Instance.HideLoading();
                        CardNumber = CardDetail.CardNumber;
                        // The balance is formatted with string interpolation, so it is not padded
                        // to the six digits of the placeholder: a balance of 42 shows as "42".
                        PointBalance = $"{CardDetail.PointsBalance}";
                        ExpiryDate = CardDetail.ExpiryDate;
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        CardNumber = "0000000000000000";
                        PointBalance = "000000";
                        ExpiryDate = DateTime.Now;
                    }
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                }
                return;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                CardNumber = "0000000000000000";
                PointBalance = "000000";
                ExpiryDate = DateTime.Now;
                return;
            }
            finally
            {
                // HideLoading runs again here, so the indicator is dismissed whichever branch
                // returned, and IsBusy is cleared once the load has finished.
                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }
        }




        #endregion

        #region Binding Properties


        public string CardNumber
        {
            get => cardNumber;
            set => SetProperty(ref cardNumber, value);
        }
        public string PointBalance
        {
            get => pointBalance;
            set => SetProperty(ref pointBalance, value);
        }
        public DateTime ExpiryDate
        {
            get => expiryDate;
            set => SetProperty(ref expiryDate, value);
        }

        /// <summary>
        /// Holds the last service response, which is null when the lookup found no card.
        /// </summary>
        public BlueCard CardDetail
        {
            get => cardDetail;
            set => SetProperty(ref cardDetail, value);
        }
        #endregion

    }
}
