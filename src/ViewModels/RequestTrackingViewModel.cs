/*
 * Shows a tracked order passed in through navigation: InitializeAsync casts the data to TrackOrder
 * and publishes it through UserRequest only when the cast succeeds, otherwise the previous value
 * stays.
 */
using System.Threading.Tasks;
using IPatient.Models.Order;
using IPatient.ViewModels.Base;
using MvvmHelpers;

namespace IPatient.ViewModels
{
    public class RequestTrackingViewModel : ViewModelBase
    {
        public override Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            var request = navigationData as TrackOrder;
            if (request != null)
            {
                UserRequest = request;
            }
            IsBusy = false;
            return base.InitializeAsync(navigationData);
        }
        private TrackOrder userRequest;

        public TrackOrder UserRequest
        {
            get { return userRequest; }
            set { SetProperty(ref userRequest, value); }
        }
    }
}
