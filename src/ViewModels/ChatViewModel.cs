/*
 * Opens a WhatsApp chat through the injected IWhatsAppChat when ChatCommand runs; InitializeAsync
 * loads nothing and only toggles IsBusy.
 */
using IPatient.Models.Enums;
using IPatient.Services.WhatsApp;
using IPatient.ViewModels.Base;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace IPatient.ViewModels
{
    public class ChatViewModel : ViewModelBase
    {
        IWhatsAppChat _whatsAppChat;
        #region Command

        /// <summary>
        /// A new AsyncCommand is built on each read of the property.
        /// </summary>
        public IAsyncCommand ChatCommand => new AsyncCommand(ChatWithUs);

        #endregion

        #region Constructor
        public ChatViewModel(IWhatsAppChat whatsAppChat)
        {
            _whatsAppChat = whatsAppChat;
        }
        #endregion

        #region Async Methods
        public override async Task InitializeAsync(object navigationData)
        {
            base.IsBusy = true;
            base.IsBusy = false;
        }

        /// <summary>
        /// Passes a fixed number and Apps.Whatsapp to OpenWhatsApp. Any exception becomes a generic
        /// alert instead of reaching the command.
        /// </summary>
        private async Task ChatWithUs()
        {
            try
            {
                //OpenChat              
                await _whatsAppChat.OpenWhatsApp("920000000000", Apps.Whatsapp);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }
        #endregion

    }
}
