/*
 * Drives the home screen: on initialization it fills a fixed list of popular categories and starts
 * loading the current user, the promo slides, the locations and the standard test rate list, then
 * offers commands for category test lists, prescription upload, service requests and chat. Tests
 * and locations follow the same cache path: reuse the lists already held in Root.Instance,
 * otherwise read the local store, and call the web service when the store is empty, has no refresh
 * date or was last refreshed on an earlier calendar day, writing fetched rows back to the store. A
 * DataState flag in Root.Instance marks each load as Fetching, Fetched or Error, and a call that
 * finds Fetching does nothing. ViewCategory filters whatever tests were loaded, and RequestService
 * needs a current user, set by SetUser or by the login popup.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using IPatient.Services.Web;
using Xamarin.Forms;
using IPatient.Models.Location;
using IPatient.ViewModels.Base;
using IPatient.Services.Settings;
using Acr.UserDialogs;
using System.Linq;
using System;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using MvvmHelpers;
using Xamarin.Essentials;
using IPatient.Models.Enums;
using IPatient.Resources;
using IPatient.Services.WhatsApp;
using IPatient.Services.BO;
using IPatient.Models.Tests;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Services;

namespace IPatient.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {
        ISettingsService _settingsService;
        IWebServices _webService;
        IUserService _userService;
        ILocationService _locationService;
        ITestService _testService;

        IWhatsAppChat _whatsAppChat;

        /// <summary>
        /// These start as empty lists, not null, so bindings see an empty list before the loaders
        /// finish; the loaders replace them wholesale, and a web result can set them to null.
        /// </summary>
        List<Models.Tests.Test> tests = new List<Models.Tests.Test>();
        List<Models.Location.Location> locations = new List<Models.Location.Location>();

        /// <summary>
        /// Expression-bodied, so each read of the property builds a new AsyncCommand; nothing is
        /// kept between reads.
        /// </summary>
        public IAsyncCommand UploadPrescriptionCommand => new AsyncCommand(UploadPrescription);
        public IAsyncCommand SampleCollectionCommand => new AsyncCommand(SampleCollection);

        /// <summary>
        /// Starts empty so the slider is bound to a list before GetPromos assigns one.
        /// </summary>
        List<Models.Promos.Promo> sliderCollection = new List<Models.Promos.Promo>();

        /// <summary>
        /// Null until PopulateData assigns the fixed category list.
        /// </summary>
        List<Models.LookUps.LookUp> popularCategories;



        public List<Models.Tests.Test> Tests { get => tests; set => tests = value; }
        public List<Models.Location.Location> Locations { get => locations; set => locations = value; }

        /// <summary>
        /// Three services are injected while the test, user and location stores are resolved from
        /// ViewModelLocator here, so those three must be registered before a HomeViewModel is
        /// built.
        /// </summary>
        public HomeViewModel(IWebServices webServices, 
            ISettingsService settingsService,
            IWhatsAppChat whatsAppChat)
        {
            _settingsService = settingsService;
            _webService = webServices;
            _whatsAppChat = whatsAppChat;

            _testService = ViewModelLocator.Resolve<ITestService>();
            _userService = ViewModelLocator.Resolve<IUserService>();
            _locationService = ViewModelLocator.Resolve<ILocationService>();
        }


        /// <summary>
        /// Sets the title, then starts PopulateData without awaiting it, so this method returns
        /// while the loaders are still running; the finally block hides any loading dialog and
        /// clears IsBusy on every path.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;
                Title = AppResources.Home;
                IsBusy = false;
                PopulateData();
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }
        }


        /// <summary>
        /// Each loader below is started without being awaited, in the order written; each runs up
        /// to its first await and then they go on side by side, each catching its own exceptions.
        /// </summary>
        async Task PopulateData()
        {
            try
            {
                // ViewCategory matches these IDs against the IDs in each test's Categories, and
                // Description holds the category's icon image name rather than text.
                PopularCategories = new List<Models.LookUps.LookUp>
                {
                    new Models.LookUps.LookUp { ID =  33, Name = "Diabetes", Code = "00133", Description="iconssugar.png" },
                    new Models.LookUps.LookUp { ID =  50, Name = "Heart", Code = "0050", Description="iconheart.png" },
                    new Models.LookUps.LookUp { ID =  53, Name = "Hepatitis", Code = "0053", Description="iconliver.png" },
                    new Models.LookUps.LookUp { ID =  56, Name = "Hypertension", Code = "0056", Description="iconbrain.png" },
                    new Models.LookUps.LookUp { ID =  65, Name = "Kidney", Code = "0065", Description="iconkidney.png" }
                };


                SetUser();
                GetPromos();
                GetStandardLocationsList();
                GetStandardTestRateList();
                RegisterDevice();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }


        /// <summary>
        /// Reads the stored user into Root.Instance.Currentuser only when there is no current user
        /// or it has no patients, and only if the user store holds at least one row; an exception
        /// is swallowed and Currentuser stays as it was.
        /// </summary>
        async Task SetUser() {
            try
            {
                if (Root.Instance.Currentuser == null || Root.Instance.Currentuser.Patients.Any() == false)
                {
                    if (await _userService.UserCount() > 0)
                    {
                        Root.Instance.Currentuser = await _userService.GetUser();
                    }
                }
            }
            catch (Exception e) { 
                
            }
        }


        /// <summary>
        /// Makes the same check as SetUser: with no current user, or one without patients, it reads
        /// the stored user back when the store has any; failures are ignored.
        /// </summary>
        async Task RegisterDevice() {
            try
            {
                if (Root.Instance.Currentuser == null || Root.Instance.Currentuser.Patients.Any() == false)
                {
                    if (await _userService.UserCount() > 0)
                    {
                        Root.Instance.Currentuser = await _userService.GetUser();
                    }
                }
            }
            catch {

            }
        }


        /// <summary>
        /// Server promos are used only when Root.Instance.Promos is null, the device is online and
        /// the call returns at least one promo; otherwise, and after any exception, the slider gets
        /// the four built-in slides.
        /// </summary>
        async Task GetPromos() {
            try
            {
                if (Root.Instance.Promos == null && IsConnected)
                {
                    var promos = await _webService.GetPromos();
                    if (promos != null && promos.Any())
                    {
                        SliderCollection = promos;
                        OnPropertyChanged(nameof(SliderCollection));
                    }
                    else {
                        SliderCollection = new List<Models.Promos.Promo>
                        {
                            new Models.Promos.Promo
                            {
                                FileName = "Slide1",
                                Url = Resources.Icons.Slide1
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide2",
                                Url = Resources.Icons.Slide2
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide3",
                                Url = Resources.Icons.Slide3
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide4",
                                Url = Resources.Icons.Slide4
                            }
                        };
                    }                
                }
                else
                {
                    SliderCollection = new List<Models.Promos.Promo>
                        {
                            new Models.Promos.Promo
                            {
                                FileName = "Slide1",
                                Url = Resources.Icons.Slide1
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide2",
                                Url = Resources.Icons.Slide2
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide3",
                                Url = Resources.Icons.Slide3
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide4",
                                Url = Resources.Icons.Slide4
                            }
                        };
                }

                OnPropertyChanged(nameof(SliderCollection));
            }
            catch (Exception e) {
                SliderCollection = new List<Models.Promos.Promo>
                        {
                            new Models.Promos.Promo
                            {
                                FileName = "Slide1",
                                Url = Resources.Icons.Slide1
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide2",
                                Url = Resources.Icons.Slide2
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide3",
                                Url = Resources.Icons.Slide3
                            },

                            new Models.Promos.Promo
                            {
                                FileName = "Slide4",
                                Url = Resources.Icons.Slide4
                            }
                        };

                OnPropertyChanged(nameof(SliderCollection));
            }
        }

        /// <summary>
        /// Both setters raise PropertyChanged so bound views refresh when a loader replaces the
        /// list.
        /// </summary>
        public List<Models.Promos.Promo> SliderCollection { get => sliderCollection; set { sliderCollection = value; OnPropertyChanged(nameof(SliderCollection)); } }
        public List<Models.LookUps.LookUp> PopularCategories { get => popularCategories; set { popularCategories = value; OnPropertyChanged(nameof(PopularCategories)); } }

        /// <summary>
        /// Tests are taken, in order of preference, from Root.Instance.Tests, the local store or
        /// the web service. Staleness goes by calendar date, not 24 hours: refreshed at 23:50 and
        /// checked at 00:10 the next day gives (today - yesterday).Days = 1, so the web is tried;
        /// refreshed at 00:10 and checked at 23:50 the same day gives 0, so the store is read.
        /// </summary>
        public async Task GetStandardTestRateList()
        {
            try
            {
                // Any state other than Fetching, Error included, lets a load start; a call made
                // while another is fetching returns without touching Tests.
                if (Root.Instance.TetsDataState != DataState.Fetching)
                {
                    Root.Instance.TetsDataState = DataState.Fetching;

                    // A non-empty list already held in Root.Instance wins over both the store and
                    // the web; see the else branch at the end.
                    if (Root.Instance.Tests == null || !Root.Instance.Tests.Any())
                    {
                        if (await _testService.TestCount() > 0)
                        {
                            if (await _testService.LastRefreshDate() is DateTime date)
                            {
                                if ((DateTime.Now.Date - date.Date).Days >= 1)
                                {
                                    if (IsConnected)
                                    {
                                        // If this stale-cache refresh returns nothing, no alert is
                                        // shown and the old stored rows are read back instead.
                                        Tests = await _webService.GetStandardTestsRate("", "");
                                        if (Tests != null && Tests.Any())
                                        {
                                            // Fetched rows are written to the local store so later
                                            // loads, including offline ones, can read them.
                                            await _testService.AddTests(Tests);

                                        }
                                        else
                                        {
                                            Tests = await _testService.GetTests();
                                        }
                                    }
                                    else
                                    {
                                        Tests = await _testService.GetTests();
                                    }

                                }
                                else
                                {
                                    Tests = await _testService.GetTests();
                                }
                            }
                            else
                            {
                                // Reached when rows exist but there is no refresh date; when
                                // offline, the stored rows are loaded.
                                if (IsConnected)
                                {
                                    Tests = await _webService.GetStandardTestsRate("", "");
                                    if (Tests != null && Tests.Any())
                                    {
                                        await _testService.AddTests(Tests);

                                    }
                                    else
                                    {
                                        // Tests may be null or empty here, so the check after
                                        // these branches sets Error.
                                        await Application.Current.MainPage.DisplayAlert("Alert", "Unable to get data", "OK");
                                    }
                                }
                                else
                                {
                                    Tests = await _testService.GetTests();
                                }
                            }

                        }
                        else
                        {
                            // With an empty store and no connection nothing is loaded, so Tests
                            // keeps its current value; on a fresh view model that is the empty
                            // list, and the state becomes Error.
                            if (IsConnected)
                            {
                                Tests = await _webService.GetStandardTestsRate("", "");
                                if (Tests != null && Tests.Any())
                                {
                                    await _testService.AddTests(Tests);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Alert", "Unable to get data", "OK");
                                }
                            }
                        }

                        // Only a non-empty list is published to Root.Instance; null or empty marks
                        // Error, so the next call tries again instead of reusing it.
                        if (Tests != null && Tests.Any())
                        {
                            Root.Instance.Tests = Tests;
                            Root.Instance.TetsDataState = DataState.Fetched;
                        }
                        else
                        {
                            Root.Instance.TetsDataState = DataState.Error;
                        }
                    }
                    else
                    {
                        // Assigns the shared list itself, so this view model and Root.Instance
                        // hold the same list object.
                        Tests = Root.Instance.Tests;
                        Root.Instance.TetsDataState = DataState.Fetched;
                    }
                }
            }
            catch (Exception)
            {
                // An exception moves the state from Fetching to Error, so a later call is not
                // blocked; Tests keeps whatever was assigned before the throw.
                Root.Instance.TetsDataState = DataState.Error;
            }
        }

        /// <summary>
        /// Uses the same order and calendar-day staleness rule as GetStandardTestRateList, with the
        /// location store and GetLocations: a store last refreshed yesterday is refetched when
        /// online and read back as is when offline.
        /// </summary>
        public async Task GetStandardLocationsList()
        {
            try
            {
                // Only Fetching blocks a new load; Fetched and Error both let this method run
                // again.
                if (Root.Instance.LocationDataState != DataState.Fetching)
                {
                    Root.Instance.LocationDataState = DataState.Fetching;
                    if (Root.Instance.Locations == null || !Root.Instance.Locations.Any())
                    {
                        if (await _locationService.LocationsCount() > 0)
                        {
                            if (await _locationService.LastRefreshDate() is DateTime date)
                            {
                                if ((DateTime.Now.Date - date.Date).Days >= 1)
                                {
                                    if (IsConnected)
                                    {
                                        Locations = await _webService.GetLocations();
                                        if (Locations != null && Locations.Any())
                                        {
                                            await _locationService.AddLocations(Locations);
                                        }
                                        else
                                        {
                                            Locations = await _locationService.GetLocations();
                                        }
                                    }
                                    else
                                    {
                                        Locations = await _locationService.GetLocations();
                                    }

                                }
                                else
                                {
                                    Locations = await _locationService.GetLocations();
                                }
                            }
                            else
                            {
                                if (IsConnected)
                                {
                                    Locations = await _webService.GetLocations();
                                    if (Locations != null && Locations.Any())
                                    {
                                        await _locationService.AddLocations(Locations);
                                    }
                                    else
                                    {
                                        // Reached when the store has rows but no refresh date and
                                        // the web returns nothing; the stored rows are not read
                                        // back in this case.
                                        await Application.Current.MainPage.DisplayAlert("Alert", "Unable to get data", "ok");
                                    }
                                }
                                else
                                {
                                    Locations = await _locationService.GetLocations();
                                }
                            }
                        }
                        else
                        {
                            // Offline with an empty store leaves Locations at its current value,
                            // so an empty list ends in Error.
                            if (IsConnected)
                            {
                                Locations = await _webService.GetLocations();
                                if (Locations != null && Locations.Any())
                                {
                                    await _locationService.AddLocations(Locations);
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Alert", "Unable to get data", "ok");
                                }
                            }

                        }

                        // Publishes only a non-empty list; otherwise Error lets the next call try
                        // again.
                        if (Locations != null && Locations.Any())
                        {
                            Root.Instance.Locations = Locations;
                            Root.Instance.LocationDataState = DataState.Fetched;
                        }
                        else
                        {
                            Root.Instance.LocationDataState = DataState.Error;
                        }
                    }
                    else
                    {
                        Locations = Root.Instance.Locations;
                        Root.Instance.LocationDataState = DataState.Fetched;
                    }
                }
            }
            catch (Exception)
            {
                // As for the test list, an exception here sets Error, and the in-memory check
                // that follows only looks at whether Root.Instance.Locations is empty.
                Root.Instance.LocationDataState = DataState.Error;
            }
        }

        /// <summary>
        /// Builds a new command on each read; running it calls SettingsAsync.
        /// </summary>
        public IAsyncCommand SettingsCommand => new AsyncCommand(SettingsAsync);



        /// <summary>
        /// The int parameter is the category ID that ViewCategory filters tests on.
        /// </summary>
        public IAsyncCommand<int> SelectCategory => new AsyncCommand<int>(c => ViewCategory(c));
        /// <summary>
        /// The string parameter is passed unchanged to HomeServiceRequestViewModel as navigation
        /// data.
        /// </summary>
        public IAsyncCommand<string> ServiceRequestCommand => new AsyncCommand<string>(c => RequestService(c));

        public IAsyncCommand ChatCommand => new AsyncCommand(ChatWithUs);



        /// <summary>
        /// Keeps tests that list any category whose ID equals id, so id 50 keeps only tests with a
        /// category of ID 50, and passes that list to TestViewModel; a test list with no matches
        /// still navigates, with an empty list.
        /// </summary>
        async Task ViewCategory(int id)
        {
            try
            {
                if (Tests != null && Tests.Any())
                {
                    var list = Tests.Where(t => t.Categories.Any(c => c.ID == id)).ToList();
                    await NavigationService.NavigateToAsync<TestViewModel>(list.ToList());
                }
                else
                {
                    // With no tests loaded, Retry reloads through GetStandardTestRateList and
                    // calls this method again, which asks again if the list is still empty; Cancel
                    // does nothing.
                    if (await Application.Current.MainPage.DisplayAlert("Alert", "Not able to get test. Please make sure you are conencted to internet.", "Retry", "Cancel"))
                    {
                        UserDialogs.Instance.ShowLoading();
                        await GetStandardTestRateList();
                        UserDialogs.Instance.HideLoading();
                        ViewCategory(id);
                    }
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Hides the loading dialog on every path, including Cancel, where none was shown.
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Calls the web service for the standard test rate list with two empty arguments, as the
        /// loaders do; a failure shows the generic alert.
        /// </summary>
        async Task SettingsAsync()
        {
            try
            {
                await _webService.GetStandardTestsRate("", "");
            }
            catch (Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }

        /// <summary>
        /// Opens the test list with null navigation data, unlike ViewCategory, which passes a
        /// filtered list.
        /// </summary>
        async Task SampleCollection()
        {
            try
            {
                await NavigationService.NavigateToAsync<TestViewModel>(null);
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }

        /// <summary>
        /// Shows a bottom-sheet action sheet whose options navigate to HomeServiceRequestViewModel
        /// with a request type string, "2" for the medicine prescription and "1" for the test
        /// prescription, the same kind of parameter RequestService passes.
        /// </summary>
        async Task UploadPrescription()
        {
            try
            {
                var actionSheet = new ActionSheetConfig();
                var options = new List<ActionSheetOption>
                    {
                        new ActionSheetOption(AppResources.MedicinePrescription, async () => await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>("2"), "iconsmedicine.png"),
                    new ActionSheetOption(AppResources.TestPrescription, async () => await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>("1"), "iconsamplecollect.png")
                    };
                actionSheet.UseBottomSheet = true;
                actionSheet.Cancel = new ActionSheetOption(AppResources.Cancel);
                actionSheet.Options = options;
                // Navigation happens in the chosen option's callback once the user picks it;
                // Cancel only closes the sheet.
                UserDialogs.Instance.ActionSheet(actionSheet);

            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }

        /// <summary>
        /// Opens a WhatsApp chat through the injected IWhatsAppChat with a fixed number; any
        /// failure becomes the generic alert.
        /// </summary>
        async Task ChatWithUs()
        {
            try
            {
                await _whatsAppChat.OpenWhatsApp("920000000000", Apps.Whatsapp);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }

        /// <summary>
        /// Checks run in order: connectivity, signed-in user, location permission, then device GPS;
        /// navigation with requestType happens only when all of them pass, and each failing step
        /// shows its own alert or the login popup.
        /// </summary>
        async Task RequestService(string requestType) {
            try
            {
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null)
                    {
                        // Permission is requested only when it isn't already granted, and the
                        // status is checked again afterwards, so a denial at either step stops
                        // here.
                        var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                        if (status != PermissionStatus.Granted)
                        {
                            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        }
                        if (status != PermissionStatus.Granted)
                        {
                            await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                            return;
                        }
                        else
                        {
                            if (DependencyService.Get<Services.DeviceLocation.IDeviceLocationService>().isGpsAvailable())
                            {
                                await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>(requestType);
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure device location service is enabled.", "OK");
                            }
                        }
                    }
                    else {
                        // The number and OTP fields are cleared before the login popup opens with
                        // this view model as its BindingContext, so the popup starts empty each
                        // time.
                        UserMobileNumber = string.Empty;
                        UserMobileOTP = string.Empty;
                        await PopupNavigation.Instance.PushAsync(new Login() { BindingContext = this }, true);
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
    }
}
