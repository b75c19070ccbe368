/*
 * Drives the checkout screen for the shared cart. InitializeAsync groups the cart lines by patient
 * for the summary, then reads the device's last known location and turns it into an address, loads
 * the user's saved addresses and fetches time slots for the chosen date and position. The user can
 * instead pick a saved address from a popup, or a place on a map with autocomplete; confirming a
 * map place refreshes the time slots for the new coordinates. Checkout sends one external order
 * per family member, calling itself again until the cart is empty or an order fails.
 * InitializeAsync must run before checkout, because checkoutArguments and the starting position
 * are set there.
 */
using Acr.UserDialogs;
using IPatient.Extensions;
using IPatient.Helpers;
using IPatient.Models;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using IPatient.Models.Fleet;
using IPatient.Models.Location;
using IPatient.Models.LookUps;
using IPatient.Models.Maps;
using IPatient.Models.Patient;
using IPatient.Services.BO;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace IPatient.ViewModels
{
    public class ConfirmCheckoutViewModel : ViewModelBase
    {

        #region Commands

        /// <summary>
        /// Backing list for Pins. DrawPins clears and refills it, so the map shows at most one pin.
        /// </summary>
        ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        /// <summary>
        /// Each read builds a new AsyncCommand around PostExternalOrderRequest, so no command state
        /// carries over between reads.
        /// </summary>
        public IAsyncCommand CheckOutCommand
        {
            get
            {
                return new AsyncCommand(PostExternalOrderRequest);
            }
        }
        /// <summary>
        /// Opens the saved-address popup through IntiliseAddressPopUp, which first clears any
        /// earlier choice.
        /// </summary>
        public IAsyncCommand AddressCommand
        {
            get
            {
                return new AsyncCommand(IntiliseAddressPopUp);
            }
        }

        /// <summary>
        /// Forwards the tapped PatientFleetAddress to SelectAddressRequest. A null parameter
        /// changes nothing.
        /// </summary>
        public ICommand SelectAddressCommand
        {
            get
            {
                return new AsyncCommand<PatientFleetAddress>((PatientFleetAddress c) => { return SelectAddressRequest(c); });
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Does all of its work only when the cart has lines; with an empty cart checkoutArguments
        /// stays null and no slots are loaded. Setting SelectedDate already calls GetTimeSlots, but
        /// on a first run selectedPosition is still null, so that call fetches nothing.
        /// GetLocationName then fills the position, and the explicit GetTimeSlots call afterwards
        /// does the fetch. GetTimeSlots is not awaited, so the TimeSlots notification here can fire
        /// before the slots arrive; the TimeSlots setter raises its own notification when they do.
        /// </summary>
        public async override Task InitializeAsync(object navigationData)
        {
            try
            {
                // The catch rethrows unchanged; the finally block still clears IsBusy and the
                // loading dialog. GetLocationName and GetUserExistingAddreses show and hide the
                // same dialog themselves.
                IsBusy = true;
                UserDialogs.Instance.ShowLoading();
                if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                {
                    CartListForUI();
                    MapVisibility = false;
                    // The address starts as the stored sample-collection address; GetLocationName
                    // replaces it when a location is found.
                    CheckoutArguments = new TestRequestArgument();
                    CheckoutArguments.Address = Root.Instance.UserSampleCollectionAddress;
                    SelectedDate = DateTime.Now;
                    await GetLocationName();
                    await GetUserExistingAddreses();
                    GetTimeSlots();
                    OnPropertyChanged(nameof(GroupedData));
                    OnPropertyChanged(nameof(TimeSlots));

                }

            }
            catch (Exception) { throw; }
            finally
            {
                IsBusy = false;
                UserDialogs.Instance.HideLoading();
            }

        }
        #endregion

        #region Contructors

        /// <summary>
        /// A single instance for the view model's lifetime. MoveToPositionCommand calls
        /// MoveToRegion on it to pan the map.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();


        /// <summary>
        /// IWebServices comes in as a parameter, while IRequestService is resolved from
        /// ViewModelLocator. The place commands wrap async methods in Xamarin.Forms.Command, so
        /// Execute returns before the web call finishes. Places is created here because
        /// GetPlacesByName and GetPlacesDetail clear and fill it without a null check.
        /// </summary>
        public ConfirmCheckoutViewModel(IWebServices webServices)
        {
            GetPlacesCommand = new Xamarin.Forms.Command<string>(async (param) => await GetPlacesByName(param));
            GetPlaceDetailCommand = new Xamarin.Forms.Command<GooglePlaceAutoCompletePrediction>(async (param) => await GetPlacesDetail(param));

            _requestService = ViewModelLocator.Resolve<IRequestService>();
            _webService = webServices;
            ConfirmAddressCommand = new Xamarin.Forms.Command(async () => await ConfirmAddress());
            Places = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
        }


        #endregion

        #region Private-Attributes

        private readonly IWebServices _webService;
        private readonly IRequestService _requestService;

        private decimal totalAmount;
        private decimal totalTest;
        private DateTime? selectedDate;
        private List<TimeSlots> timeSlots;
        private TimeSlots selectedTimeSlot;
        private TestRequestArgument checkoutArguments;
        private string notes;
        private List<PatientFleetAddress> addressCollection;
        private PatientFleetAddress selectedAddress;
        private Xamarin.Essentials.Location currentLocation;
        private bool mapVisibility;
        private GooglePlaceAutoCompletePrediction placeSelected;
        private bool autoCompleteResultsVisible;
        /// <summary>
        /// Several methods write this field directly, not through SelectedPosition, so those writes
        /// raise no change notification.
        /// </summary>
        private IPatient.Models.Arguments.Position selectedPosition;
        private string _pickupText;
        private string _originText;

        #endregion
        #region Properties-One-way

        /// <summary>
        /// An auto-property with no notification. Each time the code replaces the collection, it
        /// must call OnPropertyChanged itself for the view to see the change.
        /// </summary>
        public ObservableCollection<CheckoutGrouping> GroupedData { get; set; }


        public decimal TotalAmount
        {
            get { return totalAmount; }
            set
            {
                totalAmount = value;
                OnPropertyChanged(nameof(TotalAmount));
            }
        }

        public decimal TotalTest
        {
            get { return totalTest; }
            set
            {
                totalTest = value;
                OnPropertyChanged(nameof(TotalTest));
            }
        }


        /// <summary>
        /// Every set, including null, calls GetTimeSlots. A null date makes that call skip the
        /// fetch, and the earlier TimeSlots stay in place.
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
                GetTimeSlots();
            }
        }

        /// <summary>
        /// GetTimeSlots assigns this twice, first the raw list and then the sorted copy, so the
        /// view is notified twice.
        /// </summary>
        public List<TimeSlots> TimeSlots
        {
            get { return timeSlots; }
            set
            {
                timeSlots = value;
                OnPropertyChanged(nameof(TimeSlots));
            }
        }

        /// <summary>
        /// Checkout refuses to send an order while this is null; its Id becomes the order's
        /// TimeSlot.
        /// </summary>
        public TimeSlots SelectedTimeSlot
        {
            get { return selectedTimeSlot; }
            set
            {
                selectedTimeSlot = value;
                OnPropertyChanged(nameof(SelectedTimeSlot));
            }
        }

        /// <summary>
        /// Created in InitializeAsync. GetLocationName and ConfirmAddress change its Address and
        /// Location in place, then raise a notification for the whole object by name.
        /// </summary>
        public TestRequestArgument CheckoutArguments
        {
            get { return checkoutArguments; }
            set
            {
                checkoutArguments = value;
                OnPropertyChanged(nameof(CheckoutArguments));
            }
        }

        public string Notes
        {
            get { return notes; }
            set
            {
                notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }

        /// <summary>
        /// Stays at its previous value, null at first, when the service returns null or no
        /// addresses.
        /// </summary>
        public List<PatientFleetAddress> AddressCollection
        {
            get { return addressCollection; }
            set
            {
                addressCollection = value;
                OnPropertyChanged(nameof(AddressCollection));
            }
        }

        /// <summary>
        /// When set, checkout sends only this address's Id as CustomerAddressId. When null,
        /// checkout sends the map coordinates and typed address instead.
        /// </summary>
        public PatientFleetAddress SelectedAddress
        {
            get { return selectedAddress; }
            set
            {
                selectedAddress = value;
                OnPropertyChanged(nameof(SelectedAddress));
            }
        }
        #endregion


        #region Private-Methods

        /// <summary>
        /// Builds one summary row per patient. GroupBy keeps the order in which each patient first
        /// appears, and First() supplies that patient's Family object. Example: lines for patient 7
        /// at rates 100 and 50 and for patient 9 at 30 give rows (7, 2 tests, 150) and (9, 1 test,
        /// 30), then TotalAmount 180 and TotalTest 3.
        /// </summary>
        private void CartListForUI()
        {
            List<Cart> CountsList = Root.Instance.Cart.GroupBy(p => p.Family.PatientID).Select(g => g.First()).ToList();
            GroupedData = new ObservableCollection<CheckoutGrouping>();
            foreach (Cart item in CountsList)
            {
                List<Cart> TestByPatient = Root.Instance.Cart.Where(t => t.Family.PatientID == item.Family.PatientID).ToList();
                var val = new CheckoutGrouping
                {
                    Family = item.Family,
                    TotalTest = TestByPatient.Count,
                    Amount = TestByPatient.Sum(t => t.Test.Rate)
                };
                GroupedData.Add(val);
            }
            if (GroupedData != null && GroupedData.Count > 0)
            {

                TotalAmount = GroupedData.Sum(t => t.Amount);
                TotalTest = GroupedData.Sum(t => t.TotalTest);
            }
            OnPropertyChanged(nameof(GroupedData));

        }

        /// <summary>
        /// Runs synchronously, since nothing is awaited. The ToastConfig values are static
        /// defaults, so they also apply to every later toast that does not set its own.
        /// </summary>
        private async Task SelectAddressRequest(PatientFleetAddress selectedAddress)
        {
            if (selectedAddress != null)
            {
                SelectedAddress = selectedAddress;
                ToastConfig.DefaultPosition = ToastPosition.Bottom;
                ToastConfig.DefaultBackgroundColor = Color.FromHex("#2E3094").ToSystemDrawingColor();
                ToastConfig.DefaultMessageTextColor = Color.White.ToSystemDrawingColor();
                UserDialogs.Instance.Toast("Address Selected.");
            }
        }
        /// <summary>
        /// Looks up saved addresses by the mobile number of the current user's first patient. If
        /// the user has no patients, the null access is caught by the empty catch and
        /// AddressCollection is left unchanged. The notification is raised whether or not new data
        /// arrived.
        /// </summary>
        public async Task GetUserExistingAddreses()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                List<PatientFleetAddress> userExistingAddresses =
                    await _webService.GetPatientAddress(Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile);

                if (userExistingAddresses != null && userExistingAddresses.Any())
                {
                    AddressCollection = userExistingAddresses;
                }

                OnPropertyChanged(nameof(AddressCollection));

            }
            catch (FeatureNotEnabledException ex)
            {
                // Shown only when the call raises FeatureNotEnabledException.
                await Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
            }
            catch (Exception)
            {

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Clearing the choice first means that closing the popup without choosing makes checkout
        /// use the map position and typed address.
        /// </summary>
        private async Task IntiliseAddressPopUp()
        {
            SelectedAddress = null;
            await PopupNavigation.Instance.PushAsync(new PopUpAddreses(this));
        }

        /// <summary>
        /// async void, so callers continue before the slots arrive and cannot await them. The fetch
        /// needs a date that is neither null nor DateTime.MinValue and a known position. The date
        /// is sent as two-digit month, two-digit day and four-digit year, separated by hyphens. The
        /// result is then sorted by Time, ascending.
        /// </summary>
        public async void GetTimeSlots()
        {
            UserDialogs.Instance.ShowLoading();
            if (selectedDate.HasValue && selectedDate != default(DateTime) && SelectedPosition != null)
            {
                TimeSlots = await _webService.GetTimeSlots(selectedPosition.Latitude, selectedPosition.Longitude, selectedDate?.ToString("MM-dd-yyyy"));
                if (TimeSlots != null && TimeSlots.Any())
                    TimeSlots = TimeSlots.OrderBy(t => t.Time).ToList();
            }
            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// UserMobileNumber and UserMobileOTP are cleared on entry. Each recursive call for the
        /// next family member reuses the same date, time slot and address choice that were used for
        /// the first member.
        /// </summary>
        async Task PostExternalOrderRequest()
        {
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            string message = string.Empty;
            if (IsConnected)
            {
                try
                {
                    OrderArgument orderArgument = new OrderArgument();
                    // The patient is taken from the first cart line, and the order carries only
                    // that family member's tests; once it is placed, the other members' tests are
                    // ordered the same way, one order per member. An empty cart makes
                    // FirstOrDefault return null and the .Family access throws into the catch
                    // below.
                    var currentPatient = Root.Instance.Currentuser.Patients.FirstOrDefault(t => t.ID == Root.Instance.Cart.FirstOrDefault().Family.PatientID);

                    if (currentPatient != null)
                    {
                        if (SelectedTimeSlot != null)
                        {
                            // Maps the stored blood group to the value sent: "3" stays "3", while
                            // "0" or anything that does not parse, including null, becomes "1".
                            bool isValid = int.TryParse(currentPatient.BloodGroup, out int bloodGroupId);

                            // selectedDate.Value throws when the date is null; the outer catch
                            // turns that into the generic error popup. Zero marital status and sex
                            // are sent as the UNKNOWN enum values.
                            orderArgument.Order = new Order()
                            {
                                Date = selectedDate.Value.ToString("yyyy-MM-dd"),
                                NexusPatient = new NexusPatient()
                                {
                                    BloodGroup = isValid ? bloodGroupId == 0 ? "1" : bloodGroupId.ToString() : "1",
                                    DateOfBirth = currentPatient.DateOfBirth.ToString("yyyy-MM-dd"),
                                    FhName = string.IsNullOrEmpty(currentPatient.FHName) ? "" : currentPatient.FHName,
                                    FirstName = string.IsNullOrEmpty(currentPatient.FirstName) ? "" : currentPatient.FirstName,
                                    LastName = string.IsNullOrEmpty(currentPatient.LastName) ? "" : currentPatient.LastName,
                                    FullName = string.IsNullOrEmpty(currentPatient.FullName) ? "" : currentPatient.FullName,
                                    MaritalStatus = currentPatient.MaritalStatus == 0 ? (int)MaritalStatus.UNKNOWN : currentPatient.MaritalStatus,
                                    MaritalStatusDescription = currentPatient.MaritalStatusDescription,
                                    NexusId = Convert.ToInt32(currentPatient.ID),
                                    Sex = currentPatient.Sex == 0 ? (int)Models.Enums.Gender.UNKNOWN : currentPatient.Sex,
                                    Phone = currentPatient.Mobile,
                                    Mobile = "",
                                    Email = "",
                                    AgeSex = "",
                                    Location = "",
                                    UserId = null,
                                    PatientNumber = string.IsNullOrEmpty(currentPatient.PatientNumber) ? "" : currentPatient.PatientNumber,
                                    FamilyId = null,
                                    FamilyRelation = null,
                                    RelationDescription = null
                                },

                                TestCodes = new List<int>()
                            };
                            // Without a saved address, the coordinates are rounded to six decimals
                            // by formatting and parsing back in the current culture; for example
                            // 31.5204123 becomes 31.520412. An empty address text is sent as the
                            // placeholder "address". A null SelectedPosition throws here and ends
                            // in the generic error popup.
                            if (SelectedAddress == null)
                            {
                                orderArgument.Order.NexusCustomerAddress = new NexusCustomerAddress()
                                {
                                    Address = string.IsNullOrEmpty(checkoutArguments.Address) ? "address" : checkoutArguments.Address,
                                    Latitude = Convert.ToDouble(SelectedPosition.Latitude.ToString("#.######")),
                                    Longitude = Convert.ToDouble(SelectedPosition.Longitude.ToString("#.######")),
                                    NexusId = Convert.ToInt32(currentPatient.ID)
                                };
                            }
                            else
                            {
                                // Only the Id of the saved address is sent; its text is used
                                // later, in the success message.
                                orderArgument.Order.CustomerAddressId = selectedAddress.Id;
                            }

                            // Only the lines of the member being ordered are collected here.
                            if (Root.Instance.Cart != null && Root.Instance.Cart.Any())
                            {
                                foreach (var item in Root.Instance.Cart.Where(t => t.Family.PatientID == currentPatient.ID))
                                {
                                    // FirstOrDefault on a List<int> returns 0 when the code is
                                    // absent, so 0 doubles as "not yet added"; this de-duplicates
                                    // the member's test codes, but a test whose code
                                    // converts to 0 would be added again on every cart line that
                                    // carries it.
                                    if (orderArgument.Order.TestCodes.FirstOrDefault(t => t == Convert.ToInt32(item.Test.Code)) == 0)
                                    {
                                        orderArgument.Order.TestCodes.Add(Convert.ToInt32(item.Test.Code));
                                    }
                                }
                            }

                            // Reaching this point needs SelectedTimeSlot to be non-null, as
                            // checked above.
                            orderArgument.Order.TimeSlot = SelectedTimeSlot.Id;

                            // No attachment is ever sent from checkout.
                            orderArgument.AttachementName = "";
                            orderArgument.Attachment = null;
                            orderArgument.IsAttachemtAvailble = false;
                            UserDialogs.Instance.ShowLoading("Requesting");
                            // A null result is treated as a failed order. A non-null result
                            // supplies Uuid, Pickup and Number for the record and the message.
                            var testRequestResult = await _webService.ExternalOrder(orderArgument);
                            if (testRequestResult != null)
                            {
                                // Stores the placed order locally under the returned Uuid. The
                                // mobile number is taken from the user's first patient, not from
                                // the member being ordered.
                                await _requestService.AddRequest(new Request()
                                {
                                    PatientName = currentPatient.FullName,
                                    PatientMobile = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile,
                                    RequestDate = DateTime.Now,
                                    Type = IPatient.Models.Enums.RequestType.Case,
                                    RequestID = testRequestResult.Uuid
                                });
                                // The "f" format prints the pickup as a full date with a short
                                // time in the current culture.
                                var visitDate = string.Format("{0:f}", testRequestResult.Pickup);
                                var patientAddress = SelectedAddress == null ? orderArgument.Order.NexusCustomerAddress.Address : SelectedAddress.Address;
                                message = $"Dear {orderArgument.Order.NexusPatient.FullName}. Thank you for choosing Bralefen Lab. Your sample collection visit has been scheduled for {visitDate} at {patientAddress}. Your visit number is {testRequestResult.Number}";
                                UserDialogs.Instance.HideLoading();
                                // This member's lines leave the cart only after the server returned
                                // a result, so a failed order leaves them intact for a retry.
                                Root.Instance.Cart = new ObservableCollection<Cart>(Root.Instance.Cart.Where(t => t.Family.PatientID != currentPatient.ID));
                                // The summary and both totals are emptied even when other members'
                                // lines remain in the cart, and nothing in the recursion rebuilds
                                // them.
                                GroupedData = new ObservableCollection<CheckoutGrouping>();
                                OnPropertyChanged(nameof(GroupedData));
                                TotalAmount = 0;
                                TotalTest = 0;
                                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Sucess) { BindingContext = this });
                                // The recursion stops when the cart is empty, or when an order
                                // fails, because a failure does not call again. Each level shows
                                // its own popup and catches its own exceptions.
                                if (Root.Instance.Cart.Any())
                                    await PostExternalOrderRequest();

                            }
                            else
                            {
                                // The cart is left unchanged, so the same member can be ordered
                                // again.
                                UserDialogs.Instance.HideLoading();
                                message = "Something went wrong please try again later.";
                                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                            }
                        }
                        else
                        {
                            // No request is made and the cart is untouched.
                            message = "please select time slot.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Required) { BindingContext = this });
                        }

                    }
                    else
                    {
                        // Reached when the first cart line's patient is not among the current
                        // user's patients.
                        message = "Something went wrong please try again later.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Required) { BindingContext = this });
                    }
                }
                catch (Exception ex)
                {
                    // The loading dialog may still be up from the request, so it is hidden before
                    // the error popup.
                    UserDialogs.Instance.HideLoading();
                    message = "Something went wrong please try again later.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                }
            }
            else
            {
                // Nothing is sent while offline, and the cart is untouched.
                message = "Please make sure you are connected to Internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
            }
        }
        /// <summary>
        /// Sends the whole cart as a single cash-on-delivery test request with the total amount and
        /// notes. On success it empties the whole cart, not one member's lines. The first patient's
        /// mobile number must be present, or the "required fields" popup is shown and nothing is
        /// sent. The same slot object is passed as both TimeSlotID and TimeSlot.
        /// </summary>
        async Task PostServiceRequest()
        {
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            string message = string.Empty;
            if (IsConnected)
            {
                try
                {
                    var testRequestInfo = new TestRequestArgument()
                    {
                        AttachementName = string.Empty,
                        Attachment = null,
                        Address = checkoutArguments.Address,
                        IsAttachemtAvailble = false,
                        Location = SelectedPosition,
                        MobileNo = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile,
                        Tests = new List<TestLookUp>(),
                        TimeSlotID = SelectedTimeSlot,
                        TimeSlot = selectedTimeSlot,
                        DateTime = selectedDate,
                        PaymentType = PaymentType.COD,
                        Amount = TotalAmount,
                        AmountPaid = decimal.Zero,
                        AdditionalNotes = Notes
                    };
                    if (!string.IsNullOrWhiteSpace(testRequestInfo.MobileNo))
                    {
                        if (Root.Instance.Cart.Count > 0)
                        {
                            foreach (var item in Root.Instance.Cart)
                            {
                                testRequestInfo.Tests.Add(new TestLookUp
                                {
                                    ID = item.Test.ID,
                                    Code = item.Test.Code,
                                    Description = item.Test.Description,
                                    Name = item.Test.Name,
                                    PatientID = item.Family.PatientID,
                                    PatientName = item.Family.Name
                                });
                            }
                        }
                        UserDialogs.Instance.ShowLoading("Requesting");
                        if (await _webService.TestRequest(testRequestInfo))
                        {
                            UserDialogs.Instance.HideLoading();
                            message = "Your request for test service is recieved";
                            Root.Instance.Cart = new ObservableCollection<Cart>();
                            GroupedData = new ObservableCollection<CheckoutGrouping>();
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Sucess) { BindingContext = this });

                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            message = "Something went wrong please try again later.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                        }
                    }
                    else
                    {
                        message = "please fill all required fields";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Required) { BindingContext = this });
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    message = "Something went wrong please try again later.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                }
            }
            else
            {
                message = "Please make sure you are connected to internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
            }
        }

        /// <summary>
        /// Hides the map without changing the address, position or time slots.
        /// </summary>
        public IAsyncCommand MapCloseCommand
        {
            get
            {
                return new AsyncCommand(async () =>
                {
                    MapVisibility = false;
                });
            }
        }

        /// <summary>
        /// Shows the map, then asks for location permission and reads the last known location only
        /// while CurrentLocation is null. Once a location is cached, each reopening draws the pin
        /// at the device location again. DrawPins then moves selectedPosition back there, even if
        /// another place was picked earlier. When permission is refused, the map stays visible with
        /// no new pin.
        /// </summary>
        public ICommand PickAddressCommand
        {
            get
            {
                return new Xamarin.Forms.Command(async (a) =>
                 {
                     MapVisibility = true;
                     if (CurrentLocation == null)
                     {
                         try
                         {
                             var permission = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                             if (permission != PermissionStatus.Granted)
                                 permission = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                             if (permission != PermissionStatus.Granted)
                             {
                                 await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                                 return;
                             }
                             // GetLastKnownLocationAsync can return null. In that case no pin is
                             // drawn and the next opening tries again.
                             CurrentLocation = await Geolocation.GetLastKnownLocationAsync();
                         }
                         catch (FeatureNotEnabledException)
                         {
                             await Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
                         }
                         catch (Exception)
                         {

                         }
                     }
                     if (CurrentLocation != null)
                     {
                         DrawPins(new GooglePlace(null)
                         {
                             Latitude = CurrentLocation.Latitude,
                             Longitude = CurrentLocation.Longitude
                         });
                     }
                 });
            }
        }
        /// <summary>
        /// GetLocationName fills this during initialisation, so when a location was found there
        /// PickAddressCommand skips the permission path.
        /// </summary>
        public Xamarin.Essentials.Location CurrentLocation
        {
            get { return currentLocation; }
            set
            {
                currentLocation = value;
                OnPropertyChanged(nameof(CurrentLocation));
            }
        }

        public bool MapVisibility
        {
            get { return mapVisibility; }
            set
            {
                mapVisibility = value;
                OnPropertyChanged(nameof(MapVisibility));
            }
        }

        public ICommand GetPlacesCommand { get; set; }

        public ICommand GetPlaceDetailCommand { get; set; }

        public ICommand ConfirmAddressCommand { get; set; }

        /// <summary>
        /// Runs the map move on the main thread. The radius is in kilometres, and DrawPins passes
        /// 1.
        /// </summary>
        public ICommand MoveToPositionCommand =>
               new Xamarin.Forms.Command<MoveToLocation>((lab) =>
               {
                   Device.BeginInvokeOnMainThread(() =>
                    MoveToRegionRequest.MoveToRegion(
                        MapSpan.FromCenterAndRadius(
                            lab.Position, Distance.FromKilometers(lab.Radius))));
               });

        /// <summary>
        /// A non-null value starts the detail lookup, and with it the pin drawing. No change
        /// notification is raised for this property.
        /// </summary>
        public GooglePlaceAutoCompletePrediction PlaceSelected
        {
            get => placeSelected;
            set
            {
                placeSelected = value;
                if (placeSelected != null)
                    GetPlaceDetailCommand.Execute(placeSelected);
            }
        }

        public ObservableCollection<GooglePlaceAutoCompletePrediction> Places { get; set; }

        public bool AutoCompleteResultsVisible
        {
            get { return autoCompleteResultsVisible; }
            set
            {
                autoCompleteResultsVisible = value;
                OnPropertyChanged(nameof(AutoCompleteResultsVisible));
            }
        }

        /// <summary>
        /// GetTimeSlots and both submission methods read this value. A null value means no time
        /// slots can be loaded and no map-based address can be ordered.
        /// </summary>
        public IPatient.Models.Arguments.Position SelectedPosition
        {
            get { return selectedPosition; }
            set
            {
                selectedPosition = value;
                OnPropertyChanged(nameof(SelectedPosition));
            }
        }

        /// <summary>
        /// Typing, for example "abc", makes any non-empty text that differs from the chosen
        /// prediction's main text show the suggestions and start a search. Text equal to that main
        /// text hides the suggestions. GetPlacesDetail sets this to the place name, so a name that
        /// differs from the main text starts another search. Empty text leaves visibility
        /// unchanged.
        /// </summary>
        public string PickupText
        {
            get => _pickupText;
            set
            {
                _pickupText = value;
                OnPropertyChanged(nameof(PickupText));
                if (PickupText == PlaceSelected?.StructuredFormatting?.MainText)
                {
                    AutoCompleteResultsVisible = false;
                }

                if (!string.IsNullOrEmpty(_pickupText) && PickupText != PlaceSelected?.StructuredFormatting?.MainText)
                {
                    AutoCompleteResultsVisible = true;
                    GetPlacesCommand.Execute(_pickupText);
                }
            }
        }

        /// <summary>
        /// Starts a search for non-empty text, but raises no notification and does not change
        /// suggestion visibility.
        /// </summary>
        public string OriginText
        {
            get => _originText;
            set
            {
                _originText = value;
                if (!string.IsNullOrEmpty(_originText))
                {
                    GetPlacesCommand.Execute(_originText);
                }
            }
        }


        /// <summary>
        /// SetProperty notifies only when the whole collection is replaced. DrawPins changes it in
        /// place and raises the notification itself.
        /// </summary>
        public ObservableCollection<Pin> Pins
        {
            get => pins;
            set => SetProperty(ref pins, value);
        }

        /// <summary>
        /// The camera starts at latitude 0, longitude 0 with zoom 20. DrawPins replaces this with
        /// zoom 10 on the new pin.
        /// </summary>
        CameraUpdate initialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(0, 0), 20);

        public CameraUpdate InitialCameraUpdate
        {
            get => initialCameraUpdate;
            set => SetProperty(ref initialCameraUpdate, value);
        }

        /// <summary>
        /// Always clears the existing pin first. A place whose latitude or longitude is exactly 0
        /// counts as no place: the map is left empty and selectedPosition keeps its old value. Any
        /// exception is swallowed and leaves the pins as they were at that moment.
        /// </summary>
        public void DrawPins(GooglePlace place)
        {
            try
            {
                var searchPoint = new Position();
                if (Pins != null && Pins.Any())
                {
                    Pins.Clear();
                }

                if (place != null && place.Longitude != 0 && place.Latitude != 0)
                {
                    var jobPin = new Pin
                    {
                        Label = place.Name ?? "",
                        Position = new Position(place.Latitude, place.Longitude),
                        Tag = place.Longitude,
                        Address = place.Name,
                        Type = PinType.Place,
                        IsDraggable = false
                    };
                    searchPoint = jobPin.Position;

                    Pins.Add(jobPin);
                }

                // After the clear above, this is true only when a pin was added in this call.
                if (Pins.Any())
                {
                    // The map place becomes the order position here, written to the field so no
                    // SelectedPosition notification fires. Time slots are not reloaded until
                    // ConfirmAddress runs.
                    selectedPosition = new IPatient.Models.Arguments.Position()
                    {
                        Latitude = place.Latitude,
                        Longitude = place.Longitude
                    };
                    MoveToPositionCommand.Execute(new MoveToLocation()
                    {Position = new Position(place.Latitude, place.Longitude),Radius = 1 });
                    InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(searchPoint, 10);
                }
                OnPropertyChanged(nameof(Pins));
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Replaces the suggestions only when results come back. An empty result keeps the previous
        /// suggestions on screen.
        /// </summary>
        public async Task GetPlacesByName(string placeText)
        {
            var placesResult = await _webService.GetPlaces(placeText);
            var places = placesResult.AutoCompletePlaces;
            if (places != null && places.Count > 0)
            {
                if (Places.Any())
                {
                    Places.Clear();
                }
                foreach (var item in places)
                {
                    Places.Add(item);
                }
            }
        }

        /// <summary>
        /// Fetches the chosen prediction's details by PlaceId, clears the suggestions, puts the
        /// place name in PickupText and pins the place. Setting PickupText runs its own search
        /// logic.
        /// </summary>
        public async Task GetPlacesDetail(GooglePlaceAutoCompletePrediction placeA)
        {
            var place = await _webService.GetPlaceDetails(placeA.PlaceId);
            if (place != null)
            {
                if (Places.Any())
                {
                    Places.Clear();
                }
                PickupText = place.Name;
                DrawPins(place);
            }
        }


        /// <summary>
        /// Used during initialisation. It sets the position from the device's last known location
        /// and fills the address from the first reverse-geocoding result, or uses an empty string
        /// when the geocoding result is null. With no location, the seeded address and null
        /// position stay. checkoutArguments must already exist; if it does not, the write throws
        /// into the empty catch after selectedPosition has already been set.
        /// </summary>
        public async Task GetLocationName()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    selectedPosition = new IPatient.Models.Arguments.Position()
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude
                    };
                    checkoutArguments.Location = selectedPosition;

                    CurrentLocation = location;
                    GeoCoding request = await _webService.GetPlaceMarkByLatlng(location.Latitude, location.Longitude);
                    if (request != null)
                    {
                        checkoutArguments.Address = request?.results?.FirstOrDefault()?.formatted_address;
                    }
                    else
                    {
                        checkoutArguments.Address = string.Empty;
                    }
                    OnPropertyChanged(nameof(CheckoutArguments));
                }
            }
            catch (FeatureNotEnabledException ex)
            {
                await Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
            }
            catch (Exception)
            {

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Turns a map position into address text. Any exception gives an empty string. A response
        /// with no results gives null, because the FirstOrDefault chain returns null rather than an
        /// empty string.
        /// </summary>
        public async Task<string> GetLocationName(Position position)
        {
            try
            {
                GeoCoding request = await _webService.GetPlaceMarkByLatlng(position.Latitude, position.Longitude);
                if (request != null)
                {
                    return request?.results?.FirstOrDefault()?.formatted_address;
                }
                else
                {
                    return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }

        }


        /// <summary>
        /// Only the typed or chosen text becomes the address. The coordinates are whatever DrawPins
        /// last stored, so text typed without picking a suggestion keeps the previous position. The
        /// time slots are then reloaded for that position and the current date.
        /// </summary>
        private async Task ConfirmAddress()
        {
            CheckoutArguments.Address = PickupText;
            OnPropertyChanged(nameof(CheckoutArguments));
            MapVisibility = false;
            GetTimeSlots();
        }
        #endregion
    }
}
