/*
 * Shows the shared cart in Root.Instance.Cart as tests grouped by patient, lets the user remove a
 * test, and starts checkout. InitializeAsync builds GroupedData from the cart on the main thread.
 * TotalTest, TotalPrice and IsEmpty read the cart again on every get, so after the cart changes
 * they only need a change notification. Removing a test edits both the shared cart and the
 * matching group, then raises notifications for each derived property. Checkout shows the login
 * popup when no user is set; otherwise it checks location permission and GPS before moving to the
 * confirm page.
 */
using IPatient.Helpers;
using IPatient.Models;
using IPatient.Models.Enums;
using IPatient.Services.DeviceLocation;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;

using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

using Rg.Plugins.Popup.Services;

namespace IPatient.ViewModels
{
    public class CartViewModel : ViewModelBase
    {
        private readonly IWebServices _webService;
        public CartViewModel(IWebServices webServices)
        {
            _webService = webServices;
        }

        #region Prop

        /// <summary>
        /// Groups of cart entries, one per patient. CartListForUI replaces the collection, and
        /// UpdateCart edits it in place.
        /// </summary>
        public ObservableCollection<CartGrouping> GroupedData { get; set; }
        /// <summary>
        /// Worked out from the shared cart on each read; it is 0 when the cart is null or empty.
        /// </summary>
        public int TotalTest
        {
            get
            {
                if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                {
                    return Root.Instance.Cart.Count;
                }
                return 0;
            }
        }
        /// <summary>
        /// Sum of each entry's Test.Rate, so two tests at 150 and 250 give 400. It is zero for a
        /// null or empty cart.
        /// </summary>
        public decimal TotalPrice
        {
            get
            {
                if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                {
                    return Root.Instance.Cart.Sum(t => t.Test.Rate);
                }
                return decimal.Zero;
            }

        }

        /// <summary>
        /// True when the cart is null or holds no entries.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// A new command object is built on each read of the property. Its parameter should be the
        /// Cart entry to remove; UpdateCart ignores any other value.
        /// </summary>
        public ICommand RemoveCommand => new Xamarin.Forms.Command((a) => UpdateCart(a));

        public IAsyncCommand CheckOutCommand => new AsyncCommand(PostServiceRequest);
        #endregion

        #region Async Methods


        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;

                // CartCount comes from the base view model, so its change is raised by name here.
                CartCount = Root.Instance.Cart.Count;
                this.OnPropertyChanged("CartCount");
                UserDialogs.Instance.ShowLoading();

                if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                {
                    // Grouping is queued to the main thread because GroupedData is bound to the
                    // UI. The finally block can hide the loading dialog before this queued work
                    // runs.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CartListForUI();

                        this.OnPropertyChanged(nameof(GroupedData));
                    });
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {

                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }

        }

        /// <summary>
        /// Builds one CartGrouping per distinct Family.PatientID, in the order each patient first
        /// appears in the cart. GroupBy with First picks one entry per patient, whose Family the
        /// group uses, and the Where then gathers all of that patient's entries. For example,
        /// entries for patients 7, 9, 7 give two groups: 7 with two tests and 9 with one.
        /// </summary>
        private void CartListForUI()
        {
            var reaultGrouped = Root.Instance.Cart.GroupBy(p => p.Family.PatientID)
                                     .Select(g => g.First())
                                     .ToList();
            // A fresh collection replaces the old one, so bindings only see it through the
            // property change raised below.
            GroupedData = new ObservableCollection<CartGrouping>();
            foreach (var item in reaultGrouped)
            {
                var Carts = Root.Instance.Cart.Where(t => t.Family.PatientID == item.Family.PatientID).ToList();
                CartGrouping cartGrouping = new CartGrouping()
                {
                    Family = item.Family,
                    Carts = Carts
                };
                GroupedData.Add(cartGrouping);
            }
            this.OnPropertyChanged(nameof(GroupedData));
        }

        /// <summary>
        /// Declared async void because a command calls it. Nothing changes unless the user
        /// confirms.
        /// </summary>
        private async void UpdateCart(object a)
        {
            if (a is Cart target)
            {
                bool yes = await UserDialogs.Instance.ConfirmAsync("Are you sure you want to remove this test.", null, "Yes", "Cancel");
                if (yes)
                {
                    // The entry leaves the shared cart first, so TotalTest, TotalPrice and IsEmpty
                    // are already correct when their notifications are raised below.
                    Root.Instance.Cart.Remove(target);

                    // Finds the group for the same patient whose Carts list holds a test with the
                    // same Test.ID.
                    var value = GroupedData?.FirstOrDefault(t => t.Family.PatientID == target.Family.PatientID && t.Carts?.FirstOrDefault(k => k.Test.ID == target.Test.ID).Test.ID == target.Test.ID);
                    // The group is taken out and put back at its place after its Carts list
                    // changes, so the collection raises change events; a group left with no tests
                    // is not put back.
                    int index = GroupedData.IndexOf(value);
                    GroupedData.Remove(value);
                    value.Carts.Remove(target);
                    if (value.Carts.Any())
                        GroupedData.Insert(index, value);

                    // Every derived property is raised together, so the totals, the empty state
                    // and the badge count follow the removal.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OnPropertyChanged(nameof(GroupedData));
                        OnPropertyChanged(nameof(TotalPrice));
                        OnPropertyChanged(nameof(TotalTest));
                        OnPropertyChanged(nameof(IsEmpty));

                        OnPropertyChanged(nameof(CartCount));

                    });
                }
            }

        }


        /// <summary>
        /// Checks, in order, the network connection, a signed-in user, location permission and GPS
        /// availability. It moves to ConfirmCheckoutViewModel only when all of them pass. Each
        /// failed check shows its own alert instead, and any exception shows a generic alert.
        /// </summary>
        private async Task PostServiceRequest()
        {
            try
            {
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser == null)
                    {
                        // Clears the login fields before showing the login popup, which binds to
                        // this view model.
                        UserMobileNumber = string.Empty;
                        UserMobileOTP = string.Empty;
                        await PopupNavigation.Instance.PushAsync(new Login() { BindingContext = this });
                    }
                    else
                    {
                        // Permission is requested only when it is not already granted, and the
                        // result of that request decides the branch below.
                        var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                        if (permissionStatus != PermissionStatus.Granted)
                        {
                            permissionStatus = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        }

                        if (permissionStatus == PermissionStatus.Granted)
                        {
                            // A granted permission is not enough on its own; the platform location
                            // service must also report that GPS is available.
                            var hasLocationService = DependencyService.Get<IDeviceLocationService>().isGpsAvailable();
                            if (hasLocationService)
                            {

                                await NavigationService.NavigateToAsync<ConfirmCheckoutViewModel>();

                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure device location service is enabled.", "OK");
                            }
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                        }
                    }


                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are conected to internet", "ok");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }
        #endregion
    }
}
