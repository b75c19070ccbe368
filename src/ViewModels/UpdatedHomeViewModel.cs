/*
 * Backs the home screen. InitializeAsync sets the title and starts PopulateData, which fills two
 * fixed lookup menus, loads a stored user, and loads promo slides, locations and standard test
 * rates. The three loads share their data with other screens through Root.Instance, where each
 * keeps its list and a DataState flag. A flag of Fetching makes a load skip its work, and a filled
 * list is reused instead of reloaded. Tests and locations come from the local store or the web
 * service, depending on a once-a-day refresh date and connectivity, and web results are written
 * back to the store. The other commands check connection, login or location permission, then
 * navigate to another view model or open a login popup bound to this one.
 */
using Acr.UserDialogs;
using IPatient.Models.Enums;
using IPatient.Models.LookUps;
using IPatient.Models.Location;
using IPatient.Models.Patient;
using IPatient.Models.Promos;
using IPatient.Models.Tests;
using IPatient.Services.BO;
using IPatient.Services.DeviceLocation;
using IPatient.Services.Settings;
using IPatient.Services.WhatsApp;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    /// <summary>
    /// NavigationService, IsConnected, IsBusy, Title, UserMobileNumber and UserMobileOTP are not
    /// declared here, so they come from ViewModelBase.
    /// </summary>
    public class UpdatedHomeViewModel : ViewModelBase
    {
        /// <summary>
        /// The web, settings and WhatsApp services arrive through the constructor, while the test,
        /// user and location services are resolved from ViewModelLocator inside it.
        /// </summary>
        ISettingsService _settingsService;
        IWebServices _webService;
        IUserService _userService;
        ILocationService _locationService;
        ITestService _testService;
        IWhatsAppChat _whatsAppChat;

        /// <summary>
        /// These command properties are expression-bodied, so each read creates a new AsyncCommand
        /// instance; a binding keeps whichever instance it read.
        /// </summary>
        public IAsyncCommand UploadPrescriptionCommand => new AsyncCommand(UploadPrescription);
        public IAsyncCommand SampleCollectionCommand => new AsyncCommand(SampleCollection);
        public IAsyncCommand TravelRequestCollectionCommand => new AsyncCommand(TravelRequest);
        public IAsyncCommand ViewRequestsCommand => new AsyncCommand(ViewRequests);
        public IAsyncCommand BlueCardCollectionCommand => new AsyncCommand(BlueCard);
        public IAsyncCommand NavigateToLocationsCommand => new AsyncCommand(async () =>
        {
            await NavigationService.NavigateToAsync<CallViewModel>();
        });
        public IAsyncCommand NavigateToReportsCommand => new AsyncCommand(async () =>
        {
            await NavigationService.NavigateToAsync<ServicesViewModel>();
        });
        /// <summary>
        /// Acts only when Root.Instance.IsLogin is false. The mobile number and OTP are cleared
        /// first so the popup opens with empty fields, and the popup gets this view model as its
        /// BindingContext so it binds to these same properties. After the push is awaited,
        /// SignInUserName is raised so the view rereads it.
        /// </summary>
        public IAsyncCommand NavigateToLoginCommand => new AsyncCommand(async () =>
        {
            if (!Root.Instance.IsLogin)
            {
                UserMobileNumber = string.Empty;
                UserMobileOTP = string.Empty;
                await PopupNavigation.Instance.PushAsync(new Views.PopUps.Login() { BindingContext = this }, true);
                OnPropertyChanged("SignInUserName");
            }
        });

        /// <summary>
        /// Plain auto-properties with no change notification; the load methods assign them and copy
        /// non-empty results into Root.Instance.
        /// </summary>
        public List<Test> Tests { get; set; } = new();
        public List<Models.Location.Location> Locations { get; set; } = new();

        /// <summary>
        /// Starts as an empty list so the slider has a non-null source before GetPromos assigns
        /// one.
        /// </summary>
        List<Promo> sliderCollection = new();

        /// <summary>
        /// All six service fields are set here, so every method below can use them without null
        /// checks.
        /// </summary>
        public UpdatedHomeViewModel(IWebServices webServices, ISettingsService settingsService, IWhatsAppChat whatsAppChat)
        {
            _settingsService = settingsService;
            _webService = webServices;
            _whatsAppChat = whatsAppChat;
            _testService = ViewModelLocator.Resolve<ITestService>();
            _userService = ViewModelLocator.Resolve<IUserService>();
            _locationService = ViewModelLocator.Resolve<ILocationService>();
        }
        /// <summary>
        /// PopulateData is started without await, so this method returns once PopulateData reaches
        /// its first await. The catch and finally here only cover the synchronous steps, while the
        /// loads handle their own exceptions. The finally block hides the loading dialog and clears
        /// IsBusy on both paths.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;
                Title = Resources.AppResources.Home;
                // Raised before the data loads so the view shows the current sign-in name straight
                // away.
                OnPropertyChanged("SignInUserName");
                IsBusy = false;
                PopulateData();
            }
            catch (Exception ex)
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
        /// Fills the two menu lists synchronously, then starts SetUser, GetPromos and the location
        /// and test loads in that order. Each runs until its first await, so their work can
        /// overlap. Their results reach the view through SliderCollection, the Tests and Locations
        /// properties, and Root.Instance.
        /// </summary>
        private async Task PopulateData()
        {
            try
            {
                // Each ID is a category ID that ViewCategory matches against Test.Categories. ID 0
                // is the "All" entry, which ViewCategory handles by passing null to the test
                // screen instead of filtering. Description holds an icon file name, not text.
                PopularCategories = new List<LookUp>
                {
                    new LookUp()
                    {
                        ID = 0,
                        Name = "All",
                        Code = "0000",
                        Description = "iconsmicroscop.png"
                    },
                    new LookUp()
                    {
                        ID = 33,
                        Name = "Diabetes",
                        Code = "00133",
                        Description = "iconssugar.png"
                    },
                    new LookUp()
                    {
                        ID = 50,
                        Name = "Heart",
                        Code = "0050",
                        Description = "iconheart.png"
                    },
                    new LookUp()
                    {
                        ID = 53,
                        Name = "Hepatitis",
                        Code = "0053",
                        Description = "iconliver.png"
                    },
                    new LookUp()
                    {
                        ID = 56,
                        Name = "Hypertension",
                        Code = "0056",
                        Description = "iconbrain.png"
                    },
                    new LookUp()
                    {
                        ID = 65,
                        Name = "Kidney",
                        Code = "0065",
                        Description = "iconkidney.png"
                    }
                };

                // Service menu entries. Here Code repeats ID as a string, and Description again
                // holds an icon file name.
                OtherServices = new List<LookUp>
                {
                    new LookUp()
                    {
                        ID = 2,
                        Name = "Medicine",
                        Code = "2",
                        Description = "iconsmedicine.png"
                    },
                    new LookUp()
                    {
                        ID = 4,
                        Name = "Radiology",
                        Code = "4",
                        Description = "iconsxray.png"
                    },
                    new LookUp()
                    {
                        ID = 7,
                        Name = "Appointment",
                        Code = "7",
                        Description = "iconshosp.png"
                    },
                    new LookUp()
                    {
                        ID = 5,
                        Name = "Home Care",
                        Code = "5",
                        Description = "iconsambulancehome.png"
                    },
                    new LookUp()
                    {
                        ID = 6,
                        Name = "Ambulance",
                        Code = "6",
                        Description = "iconsambulance.png"
                    }
                };

                // These calls are not awaited, so an exception inside them is handled by their own
                // catch blocks rather than the one below.
                SetUser();
                GetPromos();

                GetStandardLocationsList();

                GetStandardTestRateList();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }

        /// <summary>
        /// Loads a stored user only when there is no current user or the current user has no
        /// patients, and only when the user store reports at least one record. Any exception is
        /// swallowed, leaving Root.Instance.Currentuser as it was.
        /// </summary>
        private async Task SetUser()
        {
            try
            {
                if (Root.Instance.Currentuser == null || !Root.Instance.Currentuser.Patients.Any())
                {
                    if (await _userService.UserCount() > 0)
                    {
                        Root.Instance.Currentuser = await _userService.GetUser();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Every assignment raises change notification, so replacing the whole list refreshes the
        /// slider.
        /// </summary>
        public List<Promo> SliderCollection
        {
            get => sliderCollection;
            set
            {
                sliderCollection = value;
                OnPropertyChanged(nameof(SliderCollection));
            }
        }

        /// <summary>
        /// PopularCategories and OtherServices are replaced as whole lists, and each assignment
        /// raises change notification.
        /// </summary>
        List<LookUp> popularCategories;
        public List<LookUp> PopularCategories
        {
            get => popularCategories;
            set
            {
                popularCategories = value;
                OnPropertyChanged("PopularCategories");
            }
        }

        List<LookUp> otherServices;
        public List<LookUp> OtherServices
        {
            get => otherServices;
            set
            {
                otherServices = value;
                OnPropertyChanged("OtherServices");
            }
        }
        /// <summary>
        /// SelectCategory takes a category ID from PopularCategories; ServiceRequestCommand takes a
        /// request-type string that RequestService passes on to HomeServiceRequestViewModel.
        /// </summary>
        public IAsyncCommand SettingsCommand => new AsyncCommand(SettingsAsync);
        public IAsyncCommand<int> SelectCategory => new AsyncCommand<int>(c => ViewCategory(c));
        public IAsyncCommand<string> ServiceRequestCommand => new AsyncCommand<string>(c => RequestService(c));
        /// <summary>
        /// Chooses one source for the slides. Android with a major version of 11 or lower gets four
        /// built-in slides. Otherwise, with no cached Root.Instance.Promos and a connection, slides
        /// come from the web, falling back to the built-ins when the response is empty. In every
        /// other case the cached Root.Instance.Promos is used. Every path that completes ends with
        /// SliderDataState set to Fetched.
        /// </summary>
        private async Task GetPromos()
        {
            try
            {
                // Slides load only when the state is not Fetching; the state is set to
                // Fetching before any other step.
                if (Root.Instance.SliderDataState != DataState.Fetching)
                {
                    Root.Instance.SliderDataState = DataState.Fetching;
                    // Only the major version is compared, so Android 11.x gives 11 and takes this
                    // branch, while 12 goes on to the web path. Root.Instance.Promos is not set
                    // here, so every later call on such a device takes this branch again.
                    if (Device.RuntimePlatform == Device.Android && DeviceInfo.Version.Major <= 11)
                    {
                        SliderCollection = new List<Promo>()
                        {
                            new Promo()
                            {
                                FileName = "Slide1",
                                Url = Resources.Icons.Slide1
                            },
                            new Promo()
                            {
                                FileName = "Slide2",
                                Url = Resources.Icons.Slide2
                            },
                            new Promo()
                            {
                                FileName = "Slide3",
                                Url = Resources.Icons.Slide3
                            },
                            new Promo()
                            {
                                FileName = "Slide4",
                                Url = Resources.Icons.Slide4
                            }
                        };
                        Root.Instance.SliderDataState = DataState.Fetched;
                    }
                    else if (Root.Instance.Promos == null && IsConnected)
                    {
                        // Reached only when nothing is cached and IsConnected is true.
                        var promoResponses = await _webService.GetPromos();
                        if (promoResponses != null && promoResponses.Any())
                        {
                            var list = new List<Promo>();
                            foreach (var p in promoResponses)
                            {
                                // Keeps the text before the first dot, so "promo.banner.jpg" gives
                                // "promo", and a name with no dot is kept whole. A null FileName
                                // throws, which sends control to the catch block and its built-in
                                // slides.
                                var name = p.FileName.Split('.');
                                list.Add(new Promo()
                                {
                                    FileName = name[0],
                                    Url = p.Url
                                });
                            }

                            SliderCollection = list;
                            // Caching the list in Root.Instance makes later calls take the final
                            // else branch instead of fetching again.
                            Root.Instance.Promos = list;
                            Root.Instance.SliderDataState = DataState.Fetched;
                        }
                        else
                        {
                            // A null or empty response shows the built-in slides without setting
                            // Root.Instance.Promos, so the next call tries the web again.
                            SliderCollection = new List<Promo>()
                        {
                            new Promo()
                            {
                                FileName = "Slide1",
                                Url = Resources.Icons.Slide1
                            },
                            new Promo()
                            {
                                FileName = "Slide2",
                                Url = Resources.Icons.Slide2
                            },
                            new Promo()
                            {
                                FileName = "Slide3",
                                Url = Resources.Icons.Slide3
                            },
                            new Promo()
                            {
                                FileName = "Slide4",
                                Url = Resources.Icons.Slide4
                            }
                        };
                            Root.Instance.SliderDataState = DataState.Fetched;
                        }
                    }
                    else
                    {
                        // Reached when Root.Instance.Promos is already filled, or when it is null
                        // and there is no connection; in the second case this assigns null.
                        SliderCollection = Root.Instance.Promos;
                        Root.Instance.SliderDataState = DataState.Fetched;
                    }
                    // The setter has already raised this notification on every branch above; this
                    // raises it once more.
                    OnPropertyChanged("SliderCollection");
                }
            }
            catch (Exception ex)
            {
                // On any exception the built-in slides are shown and the state is set to Fetched,
                // so SliderDataState does not stay at Fetching and block later calls.
                SliderCollection = new List<Promo>()
                {
                    new Promo()
                    {
                        FileName = "Slide1",
                        Url = Resources.Icons.Slide1
                    },
                    new Promo()
                    {
                        FileName = "Slide2",
                        Url = Resources.Icons.Slide2
                    },
                    new Promo()
                    {
                        FileName = "Slide3",
                        Url = Resources.Icons.Slide3
                    },
                    new Promo()
                    {
                        FileName = "Slide4",
                        Url = Resources.Icons.Slide4
                    }
                };
                OnPropertyChanged("SliderCollection");
                Root.Instance.SliderDataState = DataState.Fetched;
            }
        }

        /// <summary>
        /// If Root.Instance.Tests already holds items, they are reused. Otherwise, with tests in
        /// the local store, the store is used unless the last refresh was on an earlier day or has
        /// no date; in those cases the web is tried when connected. With an empty store, the web is
        /// the only source and nothing is loaded offline. A web result with items is saved through
        /// AddTests. The final check sets Fetched with a non-empty list or Error otherwise.
        /// </summary>
        public async Task GetStandardTestRateList()
        {
            try
            {
                // The whole load runs only when the state is not Fetching; setting
                // Fetching first marks the load as in progress in the shared Root state.
                if (Root.Instance.TetsDataState != DataState.Fetching)
                {
                    Root.Instance.TetsDataState = DataState.Fetching;
                    if (Root.Instance.Tests == null || !Root.Instance.Tests.Any())
                    {
                        if (await _testService.TestCount() > 0)
                        {
                            var date = await _testService.LastRefreshDate();
                            if (date.HasValue)
                            {
                                // Compares calendar dates, not elapsed hours. A refresh at 23:50
                                // yesterday checked at 00:10 today gives 1 day and refreshes; a
                                // refresh at 00:10 checked at 23:50 the same day gives 0 and reads
                                // the store.
                                if ((DateTime.Now.Date - date.Value.Date).Days >= 1)
                                {
                                    if (IsConnected)
                                    {
                                        Tests = await _webService.GetStandardTestsRate();
                                        if (Tests != null && Tests.Any())
                                        {
                                            await _testService.AddTests(Tests);
                                        }
                                        else
                                        {
                                            // An empty web reply falls back to the stored tests,
                                            // so existing data is kept rather than lost.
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
                                // A store with tests but no refresh date is treated as never
                                // refreshed, so the web is tried whenever there is a connection.
                                if (IsConnected)
                                {
                                    Tests = await _webService.GetStandardTestsRate();
                                    if (Tests != null && Tests.Any())
                                    {
                                        await _testService.AddTests(Tests);
                                    }
                                    else
                                    {
                                        // Tests keeps the null or empty web result here, so the
                                        // final check below sets the state to Error.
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
                            // With an empty store and no connection there is no source, so Tests
                            // keeps whatever value it already held.
                            if (IsConnected)
                            {
                                Tests = await _webService.GetStandardTestsRate();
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
                        // Root.Instance.Tests is only overwritten with a non-empty list, so an
                        // empty result never replaces data other screens may read.
                        if (Tests != null && Tests.Any())
                        {
                            Root.Instance.Tests = Tests;
                            Root.Instance.TetsDataState = DataState.Fetched;
                        }
                        else
                            Root.Instance.TetsDataState = DataState.Error;
                    }
                    else
                    {
                        // Reuses the shared list without touching the store or the web.
                        Tests = Root.Instance.Tests;
                        Root.Instance.TetsDataState = DataState.Fetched;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception sets Error, so TetsDataState does not stay at Fetching and a later
                // call, such as ViewCategory's retry, can run the load again.
                Root.Instance.TetsDataState = DataState.Error;
            }
        }

        /// <summary>
        /// Follows the same decision table as GetStandardTestRateList, using the location service
        /// for the store and LocationDataState for the shared state. Non-empty results go into
        /// Root.Instance.Locations.
        /// </summary>
        public async Task GetStandardLocationsList()
        {
            try
            {
                // A call made while the state is Fetching does nothing at all, not even setting
                // Locations from Root.Instance.
                if (Root.Instance.LocationDataState != DataState.Fetching)
                {
                    Root.Instance.LocationDataState = DataState.Fetching;
                    if (Root.Instance.Locations == null || !Root.Instance.Locations.Any())
                    {
                        if (await _locationService.LocationsCount() > 0)
                        {
                            var date = await _locationService.LastRefreshDate();
                            if (date.HasValue)
                            {
                                // Same calendar-day rule as the test list: any earlier date gives
                                // 1 or more and triggers a web refresh when connected.
                                if ((DateTime.Now.Date - date.Value.Date).Days >= 1)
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
                                            // An empty web reply falls back to stored locations,
                                            // so a failed refresh keeps the previous data.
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
                                // Stored locations with no refresh date make the load try the web
                                // whenever there is a connection.
                                if (IsConnected)
                                {
                                    Locations = await _webService.GetLocations();
                                    if (Locations != null && Locations.Any())
                                    {
                                        await _locationService.AddLocations(Locations);
                                    }
                                    else
                                    {
                                        // Locations keeps the empty web result, so the check below
                                        // sets LocationDataState to Error.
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
                            // With no stored locations and no connection, nothing is loaded and
                            // the state ends as Error unless Locations already held items.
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
                        // Only a non-empty list is published to Root.Instance and marked Fetched.
                        if (Locations != null && Locations.Any())
                        {
                            Root.Instance.Locations = Locations;
                            Root.Instance.LocationDataState = DataState.Fetched;
                        }
                        else
                            Root.Instance.LocationDataState = DataState.Error;
                    }
                    else
                    {
                        // Reuses the shared list already loaded, possibly by another screen.
                        Locations = Root.Instance.Locations;
                        Root.Instance.LocationDataState = DataState.Fetched;

                    }
                }
            }
            catch (Exception ex)
            {
                // The Error state on exceptions keeps LocationDataState from staying at Fetching.
                Root.Instance.LocationDataState = DataState.Error;
            }
        }

        /// <summary>
        /// With tests loaded, ID 0 opens the test screen with null, and any other ID passes the
        /// tests whose Categories contain that ID. For example, 33 passes every test tagged with
        /// category 33, which may be an empty list. With no tests, a Retry answer reloads the list
        /// and calls ViewCategory again with the same ID. That call is not awaited, so this
        /// method's finally runs while the repeat is still going. The reload is skipped if
        /// TetsDataState is Fetching.
        /// </summary>
        private async Task ViewCategory(int id)
        {
            try
            {
                if (Tests != null && Tests.Any())
                {
                    if (id != 0)
                    {
                        // A test with null Categories throws here, and the catch below only hides
                        // the loading dialog.
                        var filtered = Tests.Where(t => t.Categories.Any(c => c.ID == id)).ToList();
                        await NavigationService.NavigateToAsync<TestViewModel>(filtered.ToList());
                    }
                    else
                    {
                        await NavigationService.NavigateToAsync<TestViewModel>(null);
                    }
                }
                else
                {
                    if (await Application.Current.MainPage.DisplayAlert("Alert", "Not able to get test. Please make sure you are connected to Internet.", "Retry", "Cancel"))
                    {
                        // The loading dialog is shown only around the reload; the finally block
                        // hides it again on every exit.
                        UserDialogs.Instance.ShowLoading();
                        await GetStandardTestRateList();
                        UserDialogs.Instance.HideLoading();
                        ViewCategory(id);
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Calls the test-rate web service and discards the result; only a failure is visible,
        /// through the alert.
        /// </summary>
        private async Task SettingsAsync()
        {
            try
            {
                await _webService.GetStandardTestsRate();
            }
            catch (Exception ex)
            {

                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        public IAsyncCommand ChatCommand => new AsyncCommand(ChatWithUs);

        /// <summary>
        /// Opens the test screen with null navigation data, the same as the "All" category in
        /// ViewCategory.
        /// </summary>
        private async Task SampleCollection()
        {
            try
            {
                await NavigationService.NavigateToAsync<TestViewModel>(null);
            }
            catch (Exception x)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        /// <summary>
        /// The connection is checked before login, so an offline user sees the connection alert
        /// even when not logged in.
        /// </summary>
        private async Task BlueCard()
        {
            try
            {
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null)
                    {
                        await NavigationService.NavigateToAsync<BlueCardViewModel>(null);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", "Please login to get your blue card details", "OK");
                    }

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are connected to Internet", "OK");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        /// <summary>
        /// Uses the same two checks, in the same order, as BlueCard before opening the travel
        /// request screen.
        /// </summary>
        private async Task TravelRequest()
        {
            try
            {
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null)
                    {
                        await NavigationService.NavigateToAsync<TravelRequestViewModel>(null);
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Alert", "Please login to get your blue card details", "OK");
                    }

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are connected to Internet", "OK");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        /// <summary>
        /// Checks only for a logged-in user, not connectivity, before opening the requests screen.
        /// </summary>
        private async Task ViewRequests()
        {
            try
            {
                if (Root.Instance.Currentuser != null)
                {
                    await NavigationService.NavigateToAsync<RequestMainViewModel>(null);
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Please login to view your requests.", "OK");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "OK");
            }
        }
        /// <summary>
        /// Builds a bottom action sheet with two options that open the service request screen with
        /// "2" for a medicine prescription or "1" for a test prescription. ActionSheet returns
        /// without waiting for a choice, so the navigation in the option callbacks runs after this
        /// method has finished, outside its catch block.
        /// </summary>
        private async Task UploadPrescription()
        {
            try
            {
                var options = new List<ActionSheetOption>()
                {
                    new ActionSheetOption(Resources.AppResources.MedicinePrescription, async()=> await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>(navigationData: "2"),"iconsmedicine.png"),
                    new ActionSheetOption(Resources.AppResources.TestPrescription, async()=> await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>(navigationData: "1"),"iconsamplecollect.png"),
                };
                var config = new ActionSheetConfig()
                {
                    UseBottomSheet = true,
                    Cancel = new ActionSheetOption(Resources.AppResources.Cancel),
                    Options = options
                };
                UserDialogs.Instance.ActionSheet(config);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }
        /// <summary>
        /// Opens a WhatsApp chat through the injected IWhatsAppChat service; any exception shows
        /// the generic alert.
        /// </summary>
        private async Task ChatWithUs()
        {
            try
            {
                if (DeviceInfo.Platform == DeviceInfo.Platform)
                {
                    await _whatsAppChat.OpenWhatsApp("920000000000", Models.Enums.Apps.Whatsapp);
                }
                else
                {
                    DependencyService.Get<ISocialMedia>().OpenWhatsApp("+920000000000", "hi");
                }
            }
            catch (Exception x)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }

        /// <summary>
        /// Checks in order: connection, logged-in user, location permission, then device GPS, and
        /// only when all pass does it open the service request screen with requestType as
        /// navigation data. Permission is requested only when the first check is not Granted, and
        /// the result is checked again, so a denial shows the permission alert. Without a current
        /// user, the login popup opens as in NavigateToLoginCommand, but without the IsLogin check
        /// or the SignInUserName notification.
        /// </summary>
        private async Task RequestService(string requestType)
        {
            try
            {
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null)
                    {
                        var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                        if (status != PermissionStatus.Granted)
                        {
                            status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                        }
                        if (status == PermissionStatus.Granted)
                        {
                            // Permission alone is not enough: this checks that the device's
                            // location service is switched on, through the platform
                            // IDeviceLocationService from DependencyService.
                            if (DependencyService.Get<IDeviceLocationService>().isGpsAvailable())
                            {
                                await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>(navigationData: requestType);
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
                    else
                    {
                        UserMobileNumber = string.Empty;
                        UserMobileOTP = string.Empty;
                        await PopupNavigation.Instance.PushAsync(new Views.PopUps.Login() { BindingContext = this }, true);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Alert", "Please make sure you are connected to Internet", "ok");
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong. Please try again later", "ok");
            }
        }
    }
}
