using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using IPatient.Models;
using IPatient.Services.BO;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views;
using MvvmHelpers;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    /// <summary>
    /// Request Main View Model
    /// </summary>
    public class RequestMainViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// The web services
        /// </summary>
        IWebServices _webServices;
        /// <summary>
        /// The settings service
        /// </summary>
        ISettingsService _settingsService;
        /// <summary>
        /// The request service
        /// </summary>
        IRequestService _requestService;
        /// <summary>
        /// The user requests
        /// </summary>
        private List<Request> userRequests;

        /// <summary>
        /// The view status command
        /// </summary>
        public ICommand ViewStatusCommand
        {
            get
            {
                // A new command is built each time the property is read. It takes the tapped
                // Request as its parameter.
                return new Command<Request>((a) => ViewStatus(a));
            }
        }

        /// <summary>
        /// The is empty
        /// </summary>
        private bool isEmpty;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; OnPropertyChanged("IsEmpty"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets or sets the user requests.
        /// </summary>
        /// <value>
        /// The user requests.
        /// </value>
        public List<Request> UserRequests
        {
            get { return userRequests; }
            set { SetProperty(ref userRequests, value); }
        }

        /// <summary>
        /// Called when [initialize asynchronous].
        /// </summary>
        /// <param name="navigationData">The navigation data.</param>
        /// <returns></returns>
        public override Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // GetRequests is async void and is not awaited. It returns at its first await and
            // handles its own errors.
            GetRequests();
            return base.InitializeAsync(navigationData);
        }

        #endregion

        #region (De)Constructor
        public RequestMainViewModel(IWebServices webServices, ISettingsService settingsService)
        {
            _webServices = webServices;
            _settingsService = settingsService;
            _requestService = ViewModelLocator.Resolve<IRequestService>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any exception is swallowed, and the list and IsEmpty then keep their previous values.
        /// IsBusy is cleared once the load has finished either way.
        /// </summary>
        private async void GetRequests()
        {
            try
            {
                var requests = await _requestService.GetAllRequest();
                if (requests != null && requests.Count > 0)
                {
                    IsEmpty = false;
                    // Reverses the service's list in place before binding, e.g. [A, B, C] is shown
                    // as C, B, A.
                    requests.Reverse();
                    UserRequests = requests;
                }
                else
                {
                    // UserRequests is not cleared here, so a previously loaded list stays bound.
                    IsEmpty = true;
                }
            }
            catch
            {

            }
            IsBusy = false;
        }

        /// <summary>
        /// When the service returns null or throws, nothing happens and no message is shown.
        /// </summary>
        private async void ViewStatus(Request request)
        {
            try
            {
                var orderStatus = await _webServices.GetOrderStatus(request.RequestID);
                if (orderStatus != null)
                {
                    await NavigationService.NavigateToAsync<RequestTrackingViewModel>(orderStatus);
                }
            }
            catch
            {

            }
        }
        #endregion
    }
}
