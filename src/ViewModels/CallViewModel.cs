/*
 * Shows lab locations as pins on a Google map, fed from the shared Root.Instance.Locations cache.
 * PopulateData fills a city picker with the distinct city names and selects "Lahore". The
 * LocationSelectedItem setter then narrows Locations to that city, and DrawPins rebuilds the pins.
 * ViewNearbyLabs instead finds the device position and pins every lab within 5 km, while
 * RefreshLocations reloads the cache through HomeViewModel and repopulates. Coordinates arrive as
 * degree-minute-second strings and are turned into decimal degrees by ConvertDegreeAngleToDouble;
 * the camera is moved through the bound MoveToRegionRequest.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IPatient.Helpers;
using IPatient.Models.Arguments;
using IPatient.Models.Location;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.GoogleMaps.Bindings;

namespace IPatient.ViewModels
{
    public class CallViewModel : ViewModelBase
    {
        
        /// <summary>
        /// One collection instance is kept and cleared or refilled in place by DrawPins and
        /// ViewNearbyLabs, so the bound map receives per-pin add and remove notifications.
        /// </summary>
        ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        /// <summary>
        /// Starting camera at latitude 0, longitude 0 with zoom 20, used until pins are drawn.
        /// </summary>
        CameraUpdate initialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Xamarin.Forms.GoogleMaps.Position(0, 0), 20);


        /// <summary>
        /// Bound to the map; calling MoveToRegion on this object asks the map to move its camera.
        /// </summary>
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();

        #region Commands

        /// <summary>
        /// Makes an animated move centered on the given position with a radius in kilometres, so
        /// Radius 10 gives a span reaching 10 km from the center. It runs on the main thread
        /// because it drives the map control.
        /// </summary>
        public ICommand MoveToPositionCommand => new Command<MoveToLocation>(lab =>
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                MoveToRegionRequest.MoveToRegion(MapSpan.FromCenterAndRadius(lab.Position, Xamarin.Forms.GoogleMaps.Distance.FromKilometers(lab.Radius)), true);
            });
        });


        #endregion

        #region Command
        /// <summary>
        /// The task is discarded; ViewNearbyLabs catches its own exceptions, so none escape the
        /// command.
        /// </summary>
        public ICommand ViewNearbyLabsCommand => new Command(() =>
        {
            _ = ViewNearbyLabs();
        });
        public ICommand RefreshLocationsCommand => new Command(() =>
        {
            _ = RefreshLocations();
        });
        #endregion
        /// <summary>
        /// PopulateData runs synchronously, so IsBusy covers filling the picker, but pin drawing is
        /// queued to the main thread and may finish after IsBusy is cleared.
        /// </summary>
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            PopulateData();

            IsBusy = false;
        }
        /// <summary>
        /// Does nothing when the cache is null or empty, and any exception raised while populating
        /// is swallowed.
        /// </summary>
        private void PopulateData()
        {
            try
            {
                if (Root.Instance.Locations != null && Root.Instance.Locations.Any())
                {
                    Locations = Root.Instance.Locations.ToList();


                    // Distinct on the anonymous type compares by city name and keeps
                    // first-appearance order: labs in cities A, B, A give the picker A and B.
                    PickerLocations = new List<string>(Root.Instance.Locations.Select(m => new { m.CityName }).Distinct()
                                .Select(t => t.CityName).ToList());



                    var defaultLocation = Root.Instance.Locations.FirstOrDefault(t => t.CityName == "Lahore")?.CityName;

                    var json = JsonConvert.SerializeObject(Root.Instance.Locations);

                    var locaList = JsonConvert.SerializeObject(Root.Instance.Locations.Where(t => t.CityName == "Lahore"));
                    // Assigning this runs the setter, which filters Locations to Lahore and
                    // redraws the pins. The setter filters even when the value is unchanged, so
                    // repopulating always redraws. If no lab is in Lahore, Locations ends up empty
                    // and no pins are drawn.
                    LocationSelectedItem = "Lahore";
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region Properties
        private List<string> pickerLocations;
        public List<string> PickerLocations
        {
            get => pickerLocations;
            set
            {
                SetProperty(ref pickerLocations, value);
                OnPropertyChanged(nameof(PickerLocations));
            }
        }
        private List<Models.Location.Location> locations;
        /// <summary>
        /// Raises a change notification on every assignment, even of the same list.
        /// </summary>
        public List<Models.Location.Location> Locations
        {
            get
            {
                return locations;
            }
            set
            {
                locations = value;
                OnPropertyChanged(nameof(Locations));
            }
        }


        private string locationSelectedItem;
        /// <summary>
        /// An empty or null value only stores the selection; ViewNearbyLabs relies on this to clear
        /// the picker without replacing its nearby pins.
        /// </summary>
        public string LocationSelectedItem
        {
            get => locationSelectedItem;
            set
            {
                SetProperty(ref locationSelectedItem, value);
                if (!string.IsNullOrEmpty(value) && Root.Instance.Locations != null && Root.Instance.Locations.Any())
                {
                    GetCityLocations();
                    DrawPins();
                }
            }
        }

        private Xamarin.Essentials.Location currentLocation;
        /// <summary>
        /// Holds the first fix obtained by ViewNearbyLabs; as it is only fetched while null, later
        /// searches reuse that position. Setting it raises no change notification.
        /// </summary>
        public Xamarin.Essentials.Location CurrentLocation
        {
            get
            {
                return currentLocation;
            }
            set
            {
                currentLocation = value;
            }
        }

        //pins collection
        public ObservableCollection<Pin> Pins
        {
            get
            {
                return pins;
            }
            set
            {
                SetProperty(ref pins, value);
            }
        }


        public CameraUpdate InitialCameraUpdate
        {
            get
            {
                return initialCameraUpdate;
            }
            set
            {
                SetProperty(ref initialCameraUpdate, value);
            }
        }
        #endregion
        /// <summary>
        /// Either branch shows the loading indicator, has HomeViewModel reload the standard
        /// locations and rebuilds the picker and pins from the cache. Failures are swallowed, and
        /// the finally hides the indicator.
        /// </summary>
        private async Task RefreshLocations()
        {
            try
            {
                if (Root.Instance.Locations == null || !Root.Instance.Locations.Any())
                {
                    UserDialogs.Instance.ShowLoading();
                    await ViewModelLocator.Resolve<HomeViewModel>().GetStandardLocationsList();
                    PopulateData();
                    UserDialogs.Instance.HideLoading();
                }
                else
                {
                    UserDialogs.Instance.ShowLoading();
                    await ViewModelLocator.Resolve<HomeViewModel>().GetStandardLocationsList();
                    PopulateData();
                    UserDialogs.Instance.HideLoading();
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
        /// The old list is emptied in place before being replaced, so anything still holding it
        /// sees it empty. The new list keeps only labs whose city name equals the selection
        /// exactly, case included.
        /// </summary>
        private void GetCityLocations()
        {
            if (Locations != null && Locations.Any())
            {
                Locations.Clear();
            }

            Locations = Root.Instance.Locations?.Where(t => t.CityName == LocationSelectedItem).ToList();
            OnPropertyChanged(nameof(Locations));
        }
        /// <summary>
        /// All pin work is queued to the main thread because Pins is bound to the map; exceptions
        /// in either the queuing or the queued work are swallowed.
        /// </summary>
        public void DrawPins()
        {
            Xamarin.Forms.GoogleMaps.Position positionToMove;
            try
            {

                positionToMove = new Xamarin.Forms.GoogleMaps.Position();

                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        if (Pins != null && Pins.Any())
                        {
                            Pins.Clear();
                        }
                        foreach (var lab in Locations)
                        {
                            // Labs with an empty or missing latitude or longitude string are left
                            // off the map.
                            if (!string.IsNullOrEmpty(lab.Longitude) && !string.IsNullOrEmpty(lab.Latitude))
                            {
                                // The pin's Tag carries the lab's longitude string and its Address
                                // the lab's first address line.
                                var pin1 = new Xamarin.Forms.GoogleMaps.Pin
                                {
                                    Label = "BralefenLab - " + lab.CityName,
                                    Position = new Xamarin.Forms.GoogleMaps.Position(ConvertDegreeAngleToDouble(lab.Latitude), ConvertDegreeAngleToDouble(lab.Longitude)),
                                    Tag = lab.Longitude,
                                    Address = lab.Address1,
                                    Type = PinType.Place
                                };
                                Pins.Add(pin1);
                            }
                        }
                        if (Pins.Any())
                        {
                            // The camera centers on the first pin with a 10 km radius.
                            MoveToPositionCommand.Execute(new MoveToLocation
                            {
                                Position = pins.FirstOrDefault().Position,
                                Radius = 10
                            });
                            InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(positionToMove, 10);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        public async Task ViewNearbyLabs()
        {
            try
            {
                if (CurrentLocation == null)
                {
                    try
                    {
                        // Permission is only checked, not requested; without it the user is
                        // alerted and the method returns, with the finally still hiding the
                        // indicator.
                        var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                        if (status != PermissionStatus.Granted)
                        {
                            await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                            return;
                        }
                        UserDialogs.Instance.ShowLoading("Getting Nearby Labs..");
                        CurrentLocation = await Xamarin.Essentials.Geolocation.GetLocationAsync();
                    }
                    catch (FeatureNotEnabledException en)
                    {
                        // After either catch CurrentLocation is still null, so the else branch
                        // below shows a further alert.
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
                    }
                    catch (Exception e)
                    {
                        await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                    }
                   




                }
                // A null cache makes Any throw here, and the outer catch then ends the method
                // silently.
                if (CurrentLocation != null && Root.Instance.Locations.Any())
                {
                    if (Pins != null && Pins.Any())
                    {
                        Pins.Clear();
                    }
                    if (Locations != null && Locations.Any())
                    {
                        Locations.Clear();
                    }
                    var nearbyLocations = new List<Models.Location.Location>();
                    foreach (var loc in Root.Instance.Locations)
                    {
                        // Each lab's coordinate strings are converted again; one that cannot be
                        // split into three parts becomes 0.
                        var labLocation = new Xamarin.Essentials.Location(ConvertDegreeAngleToDouble(loc.Latitude), ConvertDegreeAngleToDouble(loc.Longitude));
               
                        var distance = Xamarin.Essentials.Location.CalculateDistance(CurrentLocation, labLocation, DistanceUnits.Kilometers);
                        // The bound is inclusive: a lab 5.0 km away is pinned, one at 5.2 km is
                        // not.
                        if(distance<= 5)
                        {
                            var pin1 = new Xamarin.Forms.GoogleMaps.Pin
                            {
                                Label = "BralefenLab - " + loc.CityName,
                                Position = new Xamarin.Forms.GoogleMaps.Position(ConvertDegreeAngleToDouble(loc.Latitude), ConvertDegreeAngleToDouble(loc.Longitude)),
                                Tag = loc.Longitude,
                                Address = loc.Address1,
                                Type = PinType.Place
                            };
                            Pins.Add(pin1);
                            nearbyLocations.Add(loc);
                        }
                    }
                    // With at least one nearby lab, the camera centers on the user with a 5 km
                    // radius, and the city selection is cleared, which the setter does not act on.
                    // Locations then becomes the nearby list. With none, the pins and the old list
                    // stay cleared.
                    if (Pins.Any())
                    {
                        MoveToPositionCommand.Execute(new MoveToLocation
                        {
                            Position = new Xamarin.Forms.GoogleMaps.Position(CurrentLocation.Latitude, CurrentLocation.Longitude),
                            Radius = 5
                        });
                        LocationSelectedItem = string.Empty;
                        Locations = nearbyLocations;
                        OnPropertyChanged(nameof(Locations));
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Unable to get current location. Please make sure location is enabled.", "OK");
                }
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Example: "31°30'45\"N" becomes "31,30,45,N" and splits into four parts. The first three
        /// give 31 + 30/60 + 45/3600 = 31.5125, and the trailing letter is ignored. "-31 30 45"
        /// gives -31.5125 because the sign of the degrees is applied to the whole. A plain decimal
        /// such as "31.5125" has no separators, yields one part and returns 0.
        /// </summary>
        public double ConvertDegreeAngleToDouble(string position)
        {
            double d = 0, min = 0, sec = 0;
            // Every run of characters other than letters, digits and dots becomes one comma, so
            // any symbols can separate the parts; a leading minus sign is kept with the degrees.
            position = Regex.Replace(position, "(?!^-)[^0-9A-Za-z.]+", ",");
            var x = position.Split(',');
            if (x.Length >= 3)
            {
                d = Convert.ToDouble(x[0], System.Globalization.CultureInfo.InvariantCulture);
                min = Convert.ToDouble(x[1], System.Globalization.CultureInfo.InvariantCulture);
                sec = Convert.ToDouble(x[2], System.Globalization.CultureInfo.InvariantCulture);
                int sign = d < 0 ? -1 : 1;
                return (Math.Abs(d) + min / 60 + sec / 3600) * sign;
            }
            else
            {
                return 0;
            }
        }
    }
}
