/*
 * Drives a service request screen for seven numbered request types. InitializeAsync turns the
 * navigation value into a type and seeds the shared MailArgument with the type, family members,
 * address and device location, then loads saved addresses and, for type "1", time slots. The user
 * then builds the request by attaching a photo, searching and adding tests, choosing a saved
 * address or a map place, and picking a date and slot. PostServiceRequest sends it. Type "1" goes
 * through PostExternalOrderRequest, which maps the selected member, address, tests and slot into
 * an OrderArgument; every other type sends MailArgument as it is. The selectedPosition field is
 * shared state: GetLocationName and DrawPins write it, and GetTimeSlots and both submit paths read
 * it.
 */
using Acr.UserDialogs;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using IPatient.Models.LookUps;
using IPatient.Models.Maps;
using IPatient.Models.Tests;
using IPatient.Services.BO;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;
using Rg.Plugins.Popup.Services;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace IPatient.ViewModels
{
    /// <summary>
    /// Every remote call goes through the injected IWebServices. IRequestService is resolved from
    /// ViewModelLocator and is used only to record an order after the server accepts it.
    /// </summary>
    public class HomeServiceRequestViewModel : ViewModelBase
    {
        private readonly IWebServices _webService;
        private readonly IRequestService _requestService;
        /// <summary>
        /// These command properties are expression-bodied, so each read of a property builds a new
        /// command object that wraps the same method.
        /// </summary>
        public IAsyncCommand TakePhotoCommand => new AsyncCommand(TakePhoto);
        public IAsyncCommand PickPhotoCommand => new AsyncCommand(PickPhoto);
        public ICommand RemovePrescriptionCommand => new Xamarin.Forms.Command(RemovePrescription);
        public IAsyncCommand PostRequestCommand => new AsyncCommand(PostServiceRequest);
        /// <summary>
        /// Only hides the map; MailArgument.Address and the selected position keep whatever the map
        /// last set.
        /// </summary>
        public IAsyncCommand MapCloseCommand => new AsyncCommand(async () =>
        {
            MapVisibility = false;
        });
        /// <summary>
        /// Shows the map and, when no device location is cached in CurrentLocation yet, asks for
        /// location-when-in-use permission and reads the last known fix before pinning it.
        /// </summary>
        public ICommand PickAddressCommand => new Xamarin.Forms.Command(async (a) =>
        {
            MapVisibility = true;
            if (CurrentLocation == null)
            {
                try
                {
                    // Permission is requested only when the check does not already report it as
                    // granted, so a user who has granted it sees no system prompt.
                    var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                    if (status != PermissionStatus.Granted)
                    {
                        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    }

                    // A second check covers a refused request; the map stays visible but no pin is
                    // drawn and no position is set.
                    if (status != PermissionStatus.Granted)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                        return;
                    }

                    // GetLastKnownLocationAsync returns a cached fix and can return null, in which
                    // case the pin step below is skipped.
                    CurrentLocation = await Xamarin.Essentials.Geolocation.GetLastKnownLocationAsync();
                }
                catch (FeatureNotEnabledException fne)
                {
                    // Location services are off on the device; CurrentLocation stays null, so the
                    // next use of this command asks again.
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
                }
                catch (Exception)
                {
                }
            }
            // Reached both when CurrentLocation was already set and when it was just read.
            // DrawPins replaces any existing pin, moves the map and overwrites selectedPosition
            // with these coordinates.
            if (CurrentLocation != null)
            {
                DrawPins(new GooglePlace(null)
                {
                    Latitude = CurrentLocation.Latitude,
                    Longitude = CurrentLocation.Longitude,
                });
            }
        });
        public IAsyncCommand TestCommand => new AsyncCommand(IntiliseTestPopUp);
        public IAsyncCommand AddressCommand => new AsyncCommand(IntiliseAddressPopUp);
        /// <summary>
        /// Parameterised command: the item passed to Execute is handed to AddTestToRequest, which
        /// ignores null.
        /// </summary>
        public ICommand AddTestCommand => new AsyncCommand<Test>((c) =>
        {
            return AddTestToRequest(c);
        });
        /// <summary>
        /// Hands the chosen saved address to SelectAddressRequest, which ignores null.
        /// </summary>
        public ICommand SelectAddressCommand => new AsyncCommand<PatientFleetAddress>((c) =>
        {
            return SelectAddressRequest(c);
        });
        public ICommand RemoveTestCommand => new AsyncCommand<Test>((c) =>
        {
            return RemoveTestFromRequest(c);
        });
        /// <summary>
        /// Re-reads the device location and reverse geocodes it into MailArgument.Address.
        /// </summary>
        public ICommand GetLocationNameCommand => new AsyncCommand(() =>
        {
            return GetLocationName();
        });

        /// <summary>
        /// navigationData must be a string holding the type number, such as "1". Convert.ToInt32
        /// accepts a boxed int, but the (string) cast in SetPageTitle would then throw
        /// InvalidCastException.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            // A new MailArgument is built on every initialization, so an attachment or location
            // from an earlier visit is dropped. Template keeps the numeric type for SetImageTitle.
            MailArgument = new IPatient.Models.Arguments.EmailArgument()
            {
                Template = Convert.ToInt32(navigationData),
                IsAttachemtAvailble = false,
                Attachment = null,
                AttachementName = string.Empty,
                Location = null
            };
            // Besides the title, this sets FromSampleCollection, which decides which submit path
            // PostServiceRequest takes.
            SetPageTitle((string)navigationData);
            // FamilMembers excludes patients marked for merge, and the default mobile number comes
            // from the first remaining one. If every patient is marked, FirstOrDefault returns
            // null and the mobile number stays empty.
            if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
            {
                IsFamilyAvailble = true;
                FamilMembers = Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).ToList();
                MailArgument.MobileNo = FamilMembers.FirstOrDefault()?.Mobile;
                // The raise is needed because MobileNo was changed on the existing MailArgument
                // object rather than by assigning a new one.
                OnPropertyChanged("MailArgument");
            }
            else
            {
                IsFamilyAvailble = false;
                FamilMembers = null;
            }
            MapVisibility = true;
            // This default address is replaced by the reverse-geocoded one in GetLocationName
            // below when a location and a connection are available.
            MailArgument.Address = Root.Instance.UserSampleCollectionAddress;
            // AllTests is the unfiltered search source, TestList holds the filtered results shown
            // in the popup, and TestToRequest holds the tests the user chose.
            AllTests = Root.Instance.Tests;
            TestList = new List<Test>();
            TestToRequest = new ObservableCollection<Test>();
            SearchTestText = string.Empty;
            MapVisibility = false;
            // The SelectedDate setter calls GetTimeSlots; if no position is known yet, that call
            // fetches nothing.
            SelectedDate = DateTime.Now;
            // Runs before the slot fetch below so that selectedPosition holds device coordinates
            // when GetTimeSlots needs them.
            await GetLocationName();
            await GetUserExistingAddreses();
            if (navigationData.ToString() == "1")
            {
                // Only the sample collection type uses time slots. GetTimeSlots is async void, so
                // IsBusy is cleared below while the slots may still be loading.
                GetTimeSlots();
            }
            // When any ViewModelBase sends "UserAdded", the member list is rebuilt from the
            // current user with the same merge filter as above.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserAdded", (a) =>
            {
                FamilMembers = Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).ToList();
                OnPropertyChanged("familMembers");
            });
            IsBusy = false;
        }

        /// <summary>
        /// Saved addresses returned by the server for the user's mobile number; it stays null when
        /// the server returns none.
        /// </summary>
        private List<PatientFleetAddress> addressCollection;
        public List<PatientFleetAddress> AddressCollection
        {
            get { return addressCollection; }
            set
            {
                addressCollection = value;
                OnPropertyChanged("AddressCollection");
            }
        }
        /// <summary>
        /// When it is non-null, PostExternalOrderRequest sends only its Id instead of building a
        /// new address from the map position.
        /// </summary>
        private PatientFleetAddress selectedAddress;
        public PatientFleetAddress SelectedAddress
        {
            get { return selectedAddress; }
            set
            {
                selectedAddress = value;
                OnPropertyChanged("SelectedAddress");
            }
        }

        /// <summary>
        /// Null means no device fix has been read yet, which makes PickAddressCommand go through
        /// the permission and location steps.
        /// </summary>
        private Location currentLocation;
        public Location CurrentLocation
        {
            get { return currentLocation; }
            set
            {
                currentLocation = value;
                OnPropertyChanged("CurrentLocation");
            }
        }

        private bool mapVisibility;
        public bool MapVisibility
        {
            get { return mapVisibility; }
            set
            {
                mapVisibility = value;
                OnPropertyChanged("MapVisibility");
            }
        }
        private bool isFamilyAvailble;
        public bool IsFamilyAvailble
        {
            get { return isFamilyAvailble; }
            set { SetProperty(ref isFamilyAvailble, value); }
        }

        /// <summary>
        /// Holds the current user's patients that are not marked IsToMerge; it is null when the
        /// user has none.
        /// </summary>
        private List<IPatient.Models.Patient.PatientInfo> familMembers;
        public List<IPatient.Models.Patient.PatientInfo> FamilMembers
        {
            get { return familMembers; }
            set { SetProperty(ref familMembers, value); }
        }
        /// <summary>
        /// The full test catalogue from Root.Instance.Tests. It is never bound to the view;
        /// SearchTest filters it into TestList.
        /// </summary>
        private List<IPatient.Models.Tests.Test> AllTests;
        private List<IPatient.Models.Tests.Test> testList;
        public List<IPatient.Models.Tests.Test> TestList
        {
            get { return testList; }
            set
            {
                testList = value;
                OnPropertyChanged("TestList");
            }
        }

        /// <summary>
        /// Kept as an ObservableCollection so that Add and Remove in the add and remove methods
        /// update the list on screen without reassigning the property.
        /// </summary>
        private ObservableCollection<IPatient.Models.Tests.Test> testToRequest;
        public ObservableCollection<IPatient.Models.Tests.Test> TestToRequest
        {
            get { return testToRequest; }
            set { testToRequest = value; OnPropertyChanged("TestToRequest"); }
        }

        /// <summary>
        /// Copies FirstName into MailArgument.PatienName, one of the two fields both submit paths
        /// require to be non-blank. Setting null leaves the previous name in place.
        /// </summary>
        private IPatient.Models.Patient.PatientInfo selectedFamilyMember;
        public IPatient.Models.Patient.PatientInfo SelectedFamilyMember
        {
            get { return selectedFamilyMember; }
            set
            {
                SetProperty(ref selectedFamilyMember, value);
                if (value != null)
                {
                    MailArgument.PatienName = value.FirstName;
                }
            }
        }

        /// <summary>
        /// Each assignment re-runs SearchTest, so typing in the search box filters as the user
        /// types.
        /// </summary>
        private string searchTestText;
        public string SearchTestText
        {
            get { return searchTestText; }
            set
            {
                SetProperty(ref searchTestText, value);
                SearchTest(searchTestText);
            }
        }

        /// <summary>
        /// Every assignment, including the one in InitializeAsync, triggers a new slot fetch for
        /// the new date.
        /// </summary>
        private DateTime? selectedDate;
        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value; OnPropertyChanged("SelectedDate"); GetTimeSlots();
            }
        }

        private List<TimeSlots> timeSlots;
        public List<TimeSlots> TimeSlots
        {
            get { return timeSlots; }
            set
            {
                timeSlots = value;
                OnPropertyChanged("TimeSlots");
            }
        }
        private TimeSlots selectedTimeSlot;
        public TimeSlots SelectedTimeSlot
        {
            get { return selectedTimeSlot; }
            set { selectedTimeSlot = value; OnPropertyChanged("SelectedTimeSlot"); }
        }

        /// <summary>
        /// Fetches slots only when a real date and a position are both known; otherwise TimeSlots
        /// keeps its previous list. The date is sent as month-day-year with two-digit month and
        /// day, so the 9th of April becomes "04-09-" followed by the four-digit year.
        /// </summary>
        public async void GetTimeSlots()
        {
            UserDialogs.Instance.ShowLoading();
          
                if (selectedDate != null && selectedDate.HasValue && selectedDate != DateTime.MinValue && SelectedPosition != null)
                {
                    string selectedDateStr = selectedDate.HasValue ? selectedDate.Value.ToString("MM-dd-yyyy"):null;
                    TimeSlots = await _webService.GetTimeSlots(selectedPosition.Latitude, selectedPosition.Longitude, selectedDateStr);
                    if (TimeSlots != null && TimeSlots.Any())
                    {
                        // The server order is not relied on; a non-empty result is sorted by Time
                        // so the picker lists slots in time order.
                        TimeSlots = TimeSlots.OrderBy(t => t.Time).ToList();
                    }
                }
            

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Filters only when the text has at least three non-blank characters; shorter or blank
        /// text leaves TestList unchanged. Matching is a case-insensitive substring test, so "glu"
        /// matches a test named "Glucose Fasting". The length check reads the field, and the filter
        /// uses keyword, which holds the same value when called from the setter.
        /// </summary>
        private void SearchTest(string keyword)
        {
            if (!string.IsNullOrWhiteSpace(searchTestText))
            {
                if (searchTestText.Length > 2)
                {
                    var filteredTest = AllTests?.Where(c => c.Name.ToLower().Contains(keyword.ToLower()))?.ToList();
                    if (filteredTest != null && filteredTest.Any())
                    {
                        TestList = filteredTest;
                        OnPropertyChanged("TestList");
                    }
                    else
                    {
                        // No match empties the result list, so stale results from a longer or
                        // different search are not shown, and a toast tells the user.
                        TestList = new List<IPatient.Models.Tests.Test>();
                        UserDialogs.Instance.Toast($"No test found with the name '{keyword}'");
                    }
                }
            }
        }
        /// <summary>
        /// The shared request payload. Non-sample types send it as it is; the sample order path
        /// reads its name, mobile, address and attachment fields.
        /// </summary>
        private IPatient.Models.Arguments.EmailArgument mailArgument;
        public IPatient.Models.Arguments.EmailArgument MailArgument
        {
            get { return mailArgument; }
            set { SetProperty(ref mailArgument, value); }
        }

        private string pageTitle;
        public string PageTitle
        {
            get { return pageTitle; }
            set { pageTitle = value; OnPropertyChanged("PageTitle"); }
        }


        /// <summary>
        /// The three attachment fields are cleared together so that IsAttachemtAvailble never
        /// reports an attachment that has been dropped.
        /// </summary>
        private void RemovePrescription()
        {
            MailArgument.IsAttachemtAvailble = false;
            MailArgument.AttachementName = string.Empty;
            MailArgument.Attachment = null;
            // MailArgument is changed in place, so the change must be raised by name for bindings
            // to re-read its members.
            OnPropertyChanged("MailArgument");
        }

        /// <summary>
        /// True only for type "1"; it sends PostServiceRequest to the order path with time slots
        /// and tests.
        /// </summary>
        private bool fromSampleCollection = false;
        public bool FromSampleCollection
        {
            get { return fromSampleCollection; }
            set { fromSampleCollection = value; OnPropertyChanged("FromSampleCollection"); }
        }

        /// <summary>
        /// Codes "1" to "7" map to fixed titles and anything else falls to "Others". The flag is
        /// reset first so a later initialization with another type does not keep the sample
        /// collection path.
        /// </summary>
        private void SetPageTitle(string requestType)
        {
            FromSampleCollection = false;
            switch (requestType)
            {
                case "1":
                    PageTitle = "Home Sample Collection";
                    FromSampleCollection = true;
                    break;
                case "2":
                    PageTitle = "Medicine Delivery";
                    break;
                case "3":
                    PageTitle = "On-line Doctor Appointment";
                    break;
                case "4":
                    PageTitle = "Radiology";
                    break;
                case "5":
                    PageTitle = "Home Care";
                    break;
                case "6":
                    PageTitle = "Ambulance";
                    break;
                case "7":
                    PageTitle = "Appointment For Doctor";
                    break;
                default:
                    PageTitle = "Others";
                    break;
            }
        }
        /// <summary>
        /// Builds a name from a type prefix and the current time in yyyyMMddhhmmss, where hh is the
        /// 12-hour clock. Only type 1 gets a ".png" extension. For example, template 4 at 3:05:09
        /// in the afternoon gives "Radiology", eight date digits and then "030509".
        /// </summary>
        private void SetImageTitle()
        {
            switch (MailArgument.Template)
            {
                case 1:
                    MailArgument.AttachementName = "SampleCollection" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".png";
                    break;
                case 2:
                    MailArgument.AttachementName = "Medicine" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                case 3:
                    MailArgument.AttachementName = "OnlineAppointment" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                case 4:
                    MailArgument.AttachementName = "Radiology" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                case 5:
                    MailArgument.AttachementName = "HomeCare" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                case 6:
                    MailArgument.AttachementName = "Ambulance" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                case 7:
                    MailArgument.AttachementName = "Appointment" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
                default:
                    MailArgument.AttachementName = "Others" + DateTime.Now.ToString("yyyyMMddhhmmss");
                    break;
            }
        }
        /// <summary>
        /// Checks camera permission and hardware, takes a photo and loads its bytes into
        /// MailArgument as the attachment. Any exception, including a failed file read, is shown in
        /// an alert.
        /// </summary>
        private async Task TakePhoto()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                if (status != PermissionStatus.Granted)
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Camera Permission", "Please make sure camera permission is granted.", "OK");
                    return;
                }

                await CrossMedia.Current.Initialize();
                // Initialize must complete before these capability flags are read; without a
                // usable camera the user gets a prompt popup and nothing is changed.
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    string message = "No camera/camera acess availble.";
                    var popupPage = new PromptMessage(message, PropmptType.Prompt);
                    popupPage.BindingContext = this;
                    await PopupNavigation.Instance.PushAsync(popupPage, true);
                    return;
                }
                // The photo is saved to the album, taken with the rear camera at the plugin's
                // small size and compressed at quality 75.
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    SaveToAlbum = true,
                    DefaultCamera = CameraDevice.Rear,
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                });
                // A null file means the user cancelled, so the existing attachment is left
                // untouched.
                if (file == null)
                {
                    return;
                }
                // The whole image is read into memory; the availability flag is true only when at
                // least one byte was read.
                MailArgument.Attachment = File.ReadAllBytes(file.Path);
                MailArgument.IsAttachemtAvailble = MailArgument.Attachment.Length > 0 ? true : false;
                // The name is set after the bytes, so it follows the current Template; the raise
                // then refreshes every bound MailArgument member.
                SetImageTitle();
                OnPropertyChanged("MailArgument");
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// Unlike TakePhoto, this path has no permission check; a failure, such as a file that
        /// cannot be read, is shown in an alert as in TakePhoto.
        /// </summary>
        private async Task PickPhoto()
        {
            try
            {
                await CrossMedia.Current.Initialize();

                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    PhotoSize = PhotoSize.Small,
                    CompressionQuality = 75,
                    CustomPhotoSize = 50,
                });

                // Cancelling the picker returns null and leaves any earlier attachment in place.
                if (file == null)
                    return;
                MailArgument.Attachment = File.ReadAllBytes(file.Path);
                MailArgument.IsAttachemtAvailble = MailArgument.Attachment.Length > 0 ? true : false;
                SetImageTitle();
                OnPropertyChanged("MailArgument");
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", ex.Message, "OK");
            }
        }

        /// <summary>
        /// The user-facing entry point. It needs a connection and a non-blank patient name and
        /// mobile, then either hands off to the sample order path or sends MailArgument with the
        /// device or map position attached.
        /// </summary>
        private async Task PostServiceRequest()
        {
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            string promptMessage = string.Empty;
            if (IsConnected)
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(MailArgument.PatienName) && !string.IsNullOrWhiteSpace(MailArgument.MobileNo))
                    {
                        if (FromSampleCollection)
                        {
                            await PostExternalOrderRequest();
                        }
                        else
                        {
                            // The location is attached only when one is known; otherwise
                            // MailArgument.Location keeps its value, which InitializeAsync sets to
                            // null.
                            if (SelectedPosition != null)
                            {
                                MailArgument.Location = selectedPosition;
                            }
                            UserDialogs.Instance.ShowLoading("Requesting");
                            // The service reports success as a bool. In both branches the loading
                            // overlay is hidden before the result popup is pushed.
                            bool isSuccessfull = await _webService.RequestService(MailArgument);
                            if (isSuccessfull)
                            {
                                UserDialogs.Instance.HideLoading();
                                // The message includes PageTitle, so it names the service type
                                // chosen at initialization.
                                promptMessage = $"Your request for {PageTitle} service is recieved. You may receive call from 04200000000 for order confirmation.";
                                var popupPage = new PromptMessage(promptMessage, PropmptType.Sucess);
                                popupPage.BindingContext = this;
                                await PopupNavigation.Instance.PushAsync(popupPage, true);
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                promptMessage = "Something went wrong please try again later.";
                                var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                                popupPage.BindingContext = this;
                                await PopupNavigation.Instance.PushAsync(popupPage, true);
                            }
                        }
                    }
                    else
                    {
                        promptMessage = "please fill all required fields";
                        var popupPage = new PromptMessage(promptMessage, PropmptType.Required);
                        popupPage.BindingContext = this;
                        await PopupNavigation.Instance.PushAsync(popupPage, true);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception, including one from the web call, hides the loading overlay
                    // and shows the generic error popup.
                    UserDialogs.Instance.HideLoading();
                    promptMessage = "Something went wrong please try again later.";
                    var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                    popupPage.BindingContext = this;
                    await PopupNavigation.Instance.PushAsync(popupPage, true);
                }
            }
            else
            {
                promptMessage = "Please make sure you are connected to internet.";
                var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                popupPage.BindingContext = this;
                await PopupNavigation.Instance.PushAsync(popupPage, true);
            }
        }
        /// <summary>
        /// Builds and sends a sample collection order. Beyond the name and mobile check, it
        /// requires a selected time slot, maps SelectedFamilyMember into the patient block, and
        /// chooses a saved address id or a new address from the map position.
        /// </summary>
        private async Task PostExternalOrderRequest()
        {
            UserMobileNumber = string.Empty;
            UserMobileOTP = string.Empty;
            string promptMessage = string.Empty;
            if (IsConnected)
            {
                try
                {
                    OrderArgument orderArgument = new OrderArgument();
                    if (!string.IsNullOrWhiteSpace(MailArgument.PatienName) && !string.IsNullOrWhiteSpace(MailArgument.MobileNo))
                    {
                        if (SelectedTimeSlot != null)
                        {
                            // BloodGroup is sent as a number in text form. Non-numeric text or
                            // zero becomes "1", so "3" stays "3" while "0" and "B+" both become
                            // "1".
                            var isNumeric = int.TryParse(SelectedFamilyMember.BloodGroup, out int bloodGroup);
                            // Dates here use year-month-day, unlike the slot query. A
                            // MaritalStatus or Sex of 0 is replaced by the UNKNOWN enum value, and
                            // null strings become empty strings.
                            orderArgument.Order = new Models.Arguments.Order()
                            {
                                Date = selectedDate.Value.ToString("yyyy-MM-dd"),
                                NexusPatient = new NexusPatient()
                                {
                                    BloodGroup =isNumeric ? (bloodGroup == 0) ? "1" : bloodGroup.ToString():"1",
                                    DateOfBirth = SelectedFamilyMember.DateOfBirth.ToString("yyyy-MM-dd"),
                                    FhName = string.IsNullOrEmpty(SelectedFamilyMember.FHName) ? "" : SelectedFamilyMember.FHName,
                                    FirstName = string.IsNullOrEmpty(SelectedFamilyMember.FirstName) ? "" : SelectedFamilyMember.FirstName,
                                    LastName = string.IsNullOrEmpty(SelectedFamilyMember.LastName) ? "" : SelectedFamilyMember.LastName,
                                    FullName = string.IsNullOrEmpty(SelectedFamilyMember.FullName) ? "" : SelectedFamilyMember.FullName,
                                    MaritalStatus = SelectedFamilyMember.MaritalStatus == 0 ? (int)MaritalStatus.UNKNOWN : SelectedFamilyMember.MaritalStatus,
                                    MaritalStatusDescription = SelectedFamilyMember.MaritalStatusDescription,
                                    NexusId = Convert.ToInt32(SelectedFamilyMember.ID),
                                    Sex = SelectedFamilyMember.Sex == 0 ? (int)Models.Enums.Gender.UNKNOWN : SelectedFamilyMember.Sex,
                                    Phone = SelectedFamilyMember.Mobile,
                                    Mobile = "",
                                    Email = "",
                                    AgeSex = "",
                                    Location = "",
                                    UserId= null,
                                    PatientNumber= string.IsNullOrEmpty(SelectedFamilyMember.PatientNumber) ? "" : SelectedFamilyMember.PatientNumber,
                                    FamilyId= null,
                                    FamilyRelation= null,
                                    RelationDescription=null
                                },
                                TestCodes = new List<int>()
                            };
                            // With no saved address, a new one is built from MailArgument.Address,
                            // or the placeholder "address" when that is empty, and from
                            // SelectedPosition rounded to six decimals by "#.######", so
                            // 12.3456789 becomes 12.345679. If no position is known,
                            // SelectedPosition is null and the exception lands in the generic
                            // error catch below.
                            if (SelectedAddress==null)
                            {
                                orderArgument.Order.NexusCustomerAddress = new NexusCustomerAddress()
                                {
                                    Address = string.IsNullOrEmpty(mailArgument.Address) ? "address" : mailArgument.Address,
                                    Latitude = Convert.ToDouble(SelectedPosition.Latitude.ToString("#.######")),
                                    Longitude = Convert.ToDouble(SelectedPosition.Longitude.ToString("#.######")),
                                    NexusId = Convert.ToInt32(SelectedFamilyMember.ID)
                                };
                            }
                            else
                            {
                                // A saved address is referenced only by its Id; no coordinates are
                                // sent.
                                orderArgument.Order.CustomerAddressId = selectedAddress.Id;
                            }

                            // Each test Code is converted to an int, so a non-numeric code throws
                            // and the user sees the generic error.
                            if (TestToRequest != null && TestToRequest.Any())
                            {
                                foreach (var test in TestToRequest)
                                {
                                    orderArgument.Order.TestCodes.Add(Convert.ToInt32(test.Code));
                                }
                            }
                            // SelectedTimeSlot stays null until the user chooses a slot, so the
                            // null check above asks for one before any Id is sent.
                            orderArgument.Order.TimeSlot = SelectedTimeSlot.Id;
                            // The photo attached through TakePhoto or PickPhoto travels with the
                            // order through these three copied fields.
                            orderArgument.AttachementName = mailArgument.AttachementName;
                            orderArgument.Attachment = mailArgument.Attachment;
                            orderArgument.IsAttachemtAvailble = mailArgument.IsAttachemtAvailble;
                            UserDialogs.Instance.ShowLoading("Requesting");
                           
                            // A null result is treated as failure; a non-null one supplies Uuid,
                            // Pickup and Number for the record and the message.
                            var testRequestResult = await _webService.ExternalOrder(orderArgument);
                            if (testRequestResult != null)
                            {
                                // The stored record takes its mobile from the user's first
                                // patient, not from the selected family member, and keys the
                                // request by the server's Uuid.
                                await _requestService.AddRequest(new Models.Request()
                                {
                                    PatientName = SelectedFamilyMember.FullName,
                                    PatientMobile = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile,
                                    RequestDate = DateTime.Now,
                                    Type = RequestType.Case,
                                    RequestID=testRequestResult.Uuid
                                });
                                // "{0:f}" is the current culture's full date and short time
                                // pattern.
                                string pickupTime = string.Format("{0:f}", testRequestResult.Pickup);
                                // The address in the message matches the one sent: the new address
                                // text or the saved address.
                                string locationAddress = SelectedAddress == null? orderArgument.Order.NexusCustomerAddress.Address: SelectedAddress.Address;
                                promptMessage = $"Dear "+ orderArgument.Order.NexusPatient.FullName + ". Thank you for choosing Bralefen Lab. Your sample collection visit has been scheduled for " + pickupTime + " at "+ locationAddress + ". Your visit number is "+testRequestResult.Number;
                                UserDialogs.Instance.HideLoading();
                                var popupPage = new PromptMessage(promptMessage, PropmptType.Sucess);
                                popupPage.BindingContext = this;
                                await PopupNavigation.Instance.PushAsync(popupPage, true);
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                promptMessage = "Something went wrong please try again later.";
                                var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                                popupPage.BindingContext = this;
                                await PopupNavigation.Instance.PushAsync(popupPage, true);
                            }
                        }
                        else
                        {
                            // No slot has been chosen; nothing is sent.
                            promptMessage = "please select time slot.";
                            var popupPage = new PromptMessage(promptMessage, PropmptType.Required);
                            popupPage.BindingContext = this;
                            await PopupNavigation.Instance.PushAsync(popupPage, true);
                        }
                    }
                    else
                    {
                        promptMessage = "please fill all required fields";
                        var popupPage = new PromptMessage(promptMessage, PropmptType.Required);
                        popupPage.BindingContext = this;
                        await PopupNavigation.Instance.PushAsync(popupPage, true);
                    }
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    promptMessage = "Something went wrong please try again later.";
                    var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                    popupPage.BindingContext = this;
                    await PopupNavigation.Instance.PushAsync(popupPage, true);
                }
            }
            else
            {
                promptMessage = "Please make sure you are connected to Internet.";
                var popupPage = new PromptMessage(promptMessage, PropmptType.Error);
                popupPage.BindingContext = this;
                await PopupNavigation.Instance.PushAsync(popupPage, true);
            }
        }

        /// <summary>
        /// The search text and results are cleared before the popup opens, so it starts empty. The
        /// SearchTestText setter's SearchTest call does nothing for empty text.
        /// </summary>
        private async Task IntiliseTestPopUp()
        {
            SearchTestText = string.Empty;
            TestList = new List<Test>();
            PopUpTest popupPage = new PopUpTest(this);
            await PopupNavigation.Instance.PushAsync(popupPage, true);
        }
        /// <summary>
        /// SelectedAddress is cleared before showing the list, so closing the popup without a
        /// choice makes the order build a new address from the map position.
        /// </summary>
        private async Task IntiliseAddressPopUp()
        {
            SelectedAddress = null;
            PopUpAddreses popup = new PopUpAddreses(this);
            await PopupNavigation.Instance.PushAsync(popup, true);
        }

        /// <summary>
        /// A test whose ID is already in TestToRequest is ignored without a toast. ToastConfig
        /// defaults are static, so the position and colours set here also apply to later toasts
        /// across the app.
        /// </summary>
        private async Task AddTestToRequest(Test selectedTest)
        {
            if (selectedTest != null)
            {
                var existItem = TestToRequest.FirstOrDefault(t => t.ID == selectedTest.ID);
                if (existItem == null)
                {
                    TestToRequest.Add(selectedTest);
                    ToastConfig.DefaultPosition = ToastPosition.Bottom;
                    ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(46, 48, 148);
                    ToastConfig.DefaultMessageTextColor = System.Drawing.Color.White;
                    UserDialogs.Instance.Toast("Test Added.");
                }
            }
        }
        /// <summary>
        /// Sets the address used by PostExternalOrderRequest and confirms with a toast; null is
        /// ignored.
        /// </summary>
        private async Task SelectAddressRequest(PatientFleetAddress selectedAddress)
        {
            if (selectedAddress != null)
            {
                SelectedAddress = selectedAddress;
                ToastConfig.DefaultPosition = ToastPosition.Bottom;
                ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(46, 48, 148);
                ToastConfig.DefaultMessageTextColor = System.Drawing.Color.White;
                UserDialogs.Instance.Toast("Address Selected.");
            }
        }

        /// <summary>
        /// Whether to act is decided by matching ID; the toast is shown only when a test with that
        /// ID is present.
        /// </summary>
        private async Task RemoveTestFromRequest(Test selectedTest)
        {
            if (selectedTest != null)
            {
                var existItem = TestToRequest.FirstOrDefault(t => t.ID == selectedTest.ID);
                if (existItem != null)
                {
                    TestToRequest.Remove(selectedTest);
                    ToastConfig.DefaultPosition = ToastPosition.Bottom;
                    ToastConfig.DefaultBackgroundColor = System.Drawing.Color.FromArgb(46, 48, 148);
                    ToastConfig.DefaultMessageTextColor = System.Drawing.Color.White;
                    UserDialogs.Instance.Toast("Test Removed.");
                }
            }
        }
        /// <summary>
        /// Reads the last known device fix and, when online, makes it the selected position, stores
        /// it as CurrentLocation and reverse geocodes it into MailArgument.Address. Offline or
        /// without a fix nothing changes. Other exceptions are caught, and the loading overlay is
        /// always hidden in finally.
        /// </summary>
        public async Task GetLocationName()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null && IsConnected)
                {
                    // Assigning the field skips the SelectedPosition setter, so no change
                    // notification is raised for SelectedPosition.
                    selectedPosition = new IPatient.Models.Arguments.Position()
                    {
                        Latitude = location.Latitude,
                        Longitude = location.Longitude
                    };
                    CurrentLocation = location;
                    var info = await _webService.GetPlaceMarkByLatlng(location.Latitude, location.Longitude);
                    // The first result's formatted_address is used; when the lookup returns no
                    // results the address becomes null.
                    MailArgument.Address = info?.results?.FirstOrDefault()?.formatted_address;
                    OnPropertyChanged("MailArgument");
                }
            }
            catch (FeatureNotEnabledException fne)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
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
        /// Looks up saved addresses by the mobile number of the user's first patient. An empty or
        /// null reply keeps the previous collection, and a missing current user raises an exception
        /// that the general catch absorbs.
        /// </summary>
        public async Task GetUserExistingAddreses()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                var addresses = await _webService.GetPatientAddress(Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile);
                if (addresses!=null && addresses.Any())
                {
                    AddressCollection = addresses;
                }
                OnPropertyChanged("AddressCollection");
              
            }
            catch (FeatureNotEnabledException fne)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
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
        /// Places is created here so that GetPlacesByName can clear and fill it as soon as
        /// PickupText first triggers a search.
        /// </summary>
        public HomeServiceRequestViewModel(IWebServices webServices)
        {
            GetPlacesCommand = new Xamarin.Forms.Command<string>(async (param) => await GetPlacesByName(param));
            GetPlaceDetailCommand = new Xamarin.Forms.Command<GooglePlaceAutoCompletePrediction>(async (param) => await GetPlacesDetail(param));
            _webService = webServices;
            _requestService = ViewModelLocator.Resolve<IRequestService>();
            ConfirmAddressCommand = new Xamarin.Forms.Command(async () => await ConfirmAddress());
            Places = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
        }
        public ICommand GetPlacesCommand { set; get; }
        public ICommand GetPlaceDetailCommand { set; get; }
        public ICommand ConfirmAddressCommand { set; get; }
        /// <summary>
        /// The region change is marshalled to the main thread. Radius is in kilometres around the
        /// given position.
        /// </summary>
        public ICommand MoveToPositionCommand =>
            new Xamarin.Forms.Command<Models.Location.MoveToLocation>(lab =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    MoveToRegionRequest.MoveToRegion(MapSpan.FromCenterAndRadius(lab.Position, Distance.FromKilometers(lab.Radius)), true);
                });
            });

        /// <summary>
        /// Setting a non-null suggestion triggers the place detail fetch; the command starts it
        /// without waiting for it to finish.
        /// </summary>
        private GooglePlaceAutoCompletePrediction placeSelected;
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
        public ObservableCollection<GooglePlaceAutoCompletePrediction> Places { set; get; }
        /// <summary>
        /// Exposed for the map's MoveToRegion binding; MoveToPositionCommand sends region changes
        /// through it.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();
        private bool autoCompleteResultsVisible;

        public bool AutoCompleteResultsVisible
        {
            get { return autoCompleteResultsVisible; }
            set { autoCompleteResultsVisible = value; OnPropertyChanged("AutoCompleteResultsVisible"); }
        }

        private IPatient.Models.Arguments.Position selectedPosition;
        public IPatient.Models.Arguments.Position SelectedPosition
        {
            get { return selectedPosition; }
            set
            {
                selectedPosition = value;
                OnPropertyChanged("SelectedPosition");
            }
        }
        /// <summary>
        /// When the text equals the selected suggestion's main text, for example after a detail
        /// lookup set a matching name, the results list is hidden and no new search runs. Any other
        /// non-empty text shows the list and searches again; empty text changes neither.
        /// </summary>
        private string _pickupText;
        public string PickupText
        {
            get => _pickupText;
            set
            {
                _pickupText = value;
                OnPropertyChanged("PickupText");

                if (PickupText == PlaceSelected?.StructuredFormatting?.MainText)
                {
                    AutoCompleteResultsVisible = false;
                }

                if (!string.IsNullOrEmpty(_pickupText))
                {
                    if (PickupText != PlaceSelected?.StructuredFormatting?.MainText)
                    {
                        AutoCompleteResultsVisible = true;
                        GetPlacesCommand.Execute(_pickupText);
                    }
                }
            }
        }
        /// <summary>
        /// Searches on every non-empty value, but unlike PickupText it raises no change
        /// notification and does not change the visibility of the results.
        /// </summary>
        private string _originText;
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
        private ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        public ObservableCollection<Pin> Pins
        {
            get => pins;
            set { SetProperty(ref pins, value); }
        }
        /// <summary>
        /// The camera starts at position (0,0) with zoom 20 until DrawPins points it at a pin with
        /// zoom 10.
        /// </summary>
        private CameraUpdate initialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Position(0, 0), 20);
        public CameraUpdate InitialCameraUpdate
        {
            get => initialCameraUpdate;
            set { SetProperty(ref initialCameraUpdate, value); }
        }
        /// <summary>
        /// Replaces the pins with at most one pin for the place. A place with a latitude or
        /// longitude of exactly zero gets no pin and does not change the position. When a pin is
        /// added, selectedPosition, the map region with a 1 km radius and the camera all move to
        /// it. Exceptions end the method quietly.
        /// </summary>
        public void DrawPins(GooglePlace place)
        {
            try
            {
                Position pos = new Position();
                if (Pins != null && Pins.Any())
                {
                    Pins.Clear();
                }

                if (place != null && place.Longitude != 0 && place.Latitude != 0)
                {
                    pos = new Position(place.Latitude, place.Longitude);
                    var pin1 = new Pin
                    {
                        Label = place.Name ?? "",
                        Position = new Position(place.Latitude, place.Longitude),
                        Tag = place.Longitude,
                        Address = place.Name,
                        Type = PinType.Place,
                        IsDraggable = false,
                    };
                    Pins.Add(pin1);
                }

                // Pins was cleared above, so this is true only when a pin was just added for this
                // place.
                if (Pins.Any())
                {
                    selectedPosition = new IPatient.Models.Arguments.Position()
                    {
                        Latitude = place.Latitude,
                        Longitude = place.Longitude
                    };
                    MoveToPositionCommand
                          .Execute(new Models.Location.MoveToLocation()
                          {
                              Position = pos,
                              Radius = 1,
                          });
                    InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(pos, 10);
                }
                OnPropertyChanged("Pins");
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// Suggestions are replaced only when the service returns at least one; an empty result
        /// leaves the previous list on screen.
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
                foreach (var t in places)
                {
                    Places.Add(t);
                }
            }
        }
        /// <summary>
        /// Clears the suggestions, then sets PickupText to the place name; that setter may hide the
        /// results or start a new search. DrawPins then pins the place and sets the position used
        /// for slots and orders.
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
        /// A query-only overload that changes no state. It returns the first formatted address,
        /// null when there are no results, and an empty string when offline or on any exception.
        /// </summary>
        public async Task<string> GetLocationName(Position position)
        {
            try
            {
                if (IsConnected)
                {
                    var info = await _webService.GetPlaceMarkByLatlng(position.Latitude, position.Longitude);
                    return info?.results?.FirstOrDefault()?.formatted_address;
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Commits the map choice: the address text becomes PickupText, the map closes, and the
        /// slots are refetched for the position DrawPins last set.
        /// </summary>
        private async Task ConfirmAddress()
        {
            MailArgument.Address = PickupText;
            OnPropertyChanged("MailArgument");
            MapVisibility = false;
            GetTimeSlots();
        }

        private IPatient.Models.Arguments.Order PrepareOrderData()
        {
            IPatient.Models.Arguments.Order order = new Models.Arguments.Order()
            {
                Date = "2021-04-29",
                 NexusCustomerAddress = new NexusCustomerAddress()
                 {
                      Address="Johr Town",
                       Latitude=31.46969,
                        Longitude=74.27284,
                         NexusId=123
                 },
                 NexusPatient = new NexusPatient()
                 {
                      BloodGroup="",
                       DateOfBirth="1997-06-21",
                        FhName="",
                         FirstName="MR. TEST",
                          FullName="MR. TEST PATIENT",
                           MaritalStatus=1,
                            MaritalStatusDescription="Not Specified",
                             NexusId=123,
                              Sex=1,
                               Phone="03000000000"
                 },
                 TestCodes=new List<int>()
           
            };
            order.TestCodes.Add(1);
            order.TestCodes.Add(2);
            order.TimeSlot = 34;
            return order;
        }
    }
}
