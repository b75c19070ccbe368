/*
 * Searches places by text, shows the chosen one as a pin on a Google map, and stores the resulting
 * text as the sample-collection address. Typing into PickupText runs GetPlacesByName through
 * GetPlacesCommand, which fills Places from the web service. Setting PlaceSelected runs
 * GetPlacesDetail, which clears Places, writes the place name back into PickupText and calls
 * DrawPins. DrawPins then, on the main thread, replaces the pin and moves the map through
 * MoveToRegionRequest and InitialCameraUpdate. The commands are created in the constructor, which
 * the PlaceSelected and PickupText setters rely on, and ConfirmAddress copies PickupText to
 * Root.Instance before leaving the page.
 */
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using IPatient.Models.Location;
using IPatient.Services.Web;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using static Xamarin.Forms.GoogleMaps.MapSpan;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using Xamarin.Forms.GoogleMaps.Bindings;
using IPatient.Models.Maps;

namespace IPatient.ViewModels
{
    public class PlacesSearchViewModel : ViewModelBase
    {
        private IWebServices _webService;
        public ICommand GetPlacesCommand { get; set; }
        public ICommand GetPlaceDetailCommand { get; set; }
        public ICommand ConfirmAddressCommand { get; set; }


        GooglePlaceAutoCompletePrediction placeSelected;
        public GooglePlaceAutoCompletePrediction PlaceSelected
        {
            get
            {
                return placeSelected;
            }
            set
            {
                placeSelected = value;
                // A non-null selection starts the detail lookup right away; assigning null only
                // clears the field.
                if (placeSelected != null)
                {
                    GetPlaceDetailCommand.Execute(placeSelected);
                }
            }
        }
        public ObservableCollection<GooglePlaceAutoCompletePrediction> Places { get; set; }
        bool autoCompleteResultsVisible;
        public bool AutoCompleteResultsVisible
        {
            get
            {
                return autoCompleteResultsVisible;
            }
            set
            {
                autoCompleteResultsVisible = value;
                OnPropertyChanged("AutoCompleteResultsVisible");
            }
        }
        private string _pickupText;
        public string PickupText
        {
            get { return _pickupText; }
            set
            {
                _pickupText = value;
                OnPropertyChanged("PickupText");
                // Text equal to the selected prediction's main text hides the results and starts
                // no search; any other non-empty text shows the list and searches. For example,
                // with "Central Park" selected, typing "Central Par" searches again. Because
                // GetPlacesDetail writes place.Name here, a name that differs from MainText starts
                // another search.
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
        /// Each read builds a new command, which centres the map on the given position with a
        /// radius in kilometres, on the main thread.
        /// </summary>
        public ICommand MoveToPositionCommand =>
            new Command<MoveToLocation>(lab =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MoveToRegionRequest.MoveToRegion(FromCenterAndRadius(lab.Position, Distance.FromKilometers(lab.Radius)), true);
                        });

                    });
        public MoveToRegionRequest MoveToRegionRequest { get; } = new MoveToRegionRequest();

        ObservableCollection<Pin> pins = new ObservableCollection<Pin>();
        /// <summary>
        /// The camera starts at latitude and longitude 0 with zoom 20 until DrawPins replaces it.
        /// </summary>
        CameraUpdate initialCameraUpdate = CameraUpdateFactory.NewPositionZoom(new Xamarin.Forms.GoogleMaps.Position(0, 0), 20);

        public PlacesSearchViewModel(IWebServices webServices)
        {
            GetPlacesCommand = new Command<string>(
                async (param) => await GetPlacesByName(param));
            GetPlaceDetailCommand = new Command<GooglePlaceAutoCompletePrediction>(
                async (param) => await GetPlacesDetail(param));
            _webService = webServices;
            ConfirmAddressCommand = new Command(async () => await ConfirmAddress());
            Places = new ObservableCollection<GooglePlaceAutoCompletePrediction>();
        }
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            IsBusy = false;
        }
        string _originText;


        public string OriginText
        {
            get { return _originText; }
            set
            {
                _originText = value;

                // Unlike PickupText, this setter raises no change notification and leaves
                // AutoCompleteResultsVisible alone.
                if (!string.IsNullOrEmpty(_originText))
                {
                    GetPlacesCommand.Execute(_originText);
                }
            }

        }
        public ObservableCollection<Pin> Pins
        {
            get => pins;
            set => SetProperty(ref pins, value);
        }
        public CameraUpdate InitialCameraUpdate
        {
            get => initialCameraUpdate;
            set => SetProperty(ref initialCameraUpdate, value);
        }
        public void DrawPins(GooglePlace place)
        {
            // Set to the new pin's position, so the InitialCameraUpdate set below points at the
            // pin with zoom 10.
            Xamarin.Forms.GoogleMaps.Position positionToMove = new Xamarin.Forms.GoogleMaps.Position();
            try
            {
                // The whole body runs later on the main thread, so DrawPins returns before the
                // pins change, and the surrounding try only covers the scheduling call.
                Device.BeginInvokeOnMainThread(() =>
               {
                   if (Pins != null && Pins.Any())
                   {
                       Pins.Clear();
                   }
                   // A place whose latitude or longitude is exactly 0 gets no pin. Pins then stays
                   // empty, so the map is not moved.
                   if (place != null && place.Longitude != 0 && place.Latitude != 0)
                   {
                       Pin marker = new Pin
                       {
                           Label = place.Name ?? "",
                           Position = new Xamarin.Forms.GoogleMaps.Position(place.Latitude, place.Longitude),
                           Tag = place.Longitude,
                           Address = place.Name,
                           Type=PinType.Place,
                           IsDraggable = true,
                       };
                       Pins.Add(marker);
                       positionToMove = marker.Position;
                   }

                   if (Pins.Any())
                   {
                       // The map centres on the first pin with a 1 km radius, and the camera
                       // update is then set to zoom 10 at the same point.
                       MoveToPositionCommand.Execute(new MoveToLocation
                       {
                           Position = pins.FirstOrDefault().Position,
                           Radius = 1
                       });
                       InitialCameraUpdate = CameraUpdateFactory.NewPositionZoom(positionToMove, 10);
                   }

               });
            }
            catch (Exception)
            {
            }
        }
        public async Task GetPlacesByName(string placeText)
        {
            var places = await _webService.GetPlaces(placeText);

            // A null or empty result list leaves the previous predictions in Places.
            if (places.AutoCompletePlaces != null && places.AutoCompletePlaces.Count > 0)
            {
                if (Places.Any())
                {
                    Places.Clear();
                }

                foreach (var place in places.AutoCompletePlaces)
                {
                    Places.Add(place);
                }
            }
        }

        public async Task GetPlacesDetail(GooglePlaceAutoCompletePrediction placeA)
        {
            var place = await _webService.GetPlaceDetails(placeA.PlaceId);

            if (place != null)
            {
                // Places is cleared before PickupText is set, so the old predictions are gone
                // before any new search triggered by that write.
                if (Places.Any())
                {
                    Places.Clear();
                }
                PickupText = place.Name;
                DrawPins(place);
            }
        }

        /// <summary>
        /// Reverse-geocodes a position and joins the first placemark's feature name, sub-locality,
        /// locality and country with ", ". Missing parts leave empty segments, as in ", ,
        /// Springfield, Canada". Having no placemark, or any exception, gives an empty string.
        /// </summary>
        public async Task<string> GetLocationName(Xamarin.Forms.GoogleMaps.Position position)
        {
            try
            {
                var placeMarks = await Xamarin.Essentials.Geocoding.GetPlacemarksAsync(position.Latitude, position.Longitude);
                var placeMark = placeMarks?.FirstOrDefault();
                if (placeMark != null)
                {
                    return placeMark.FeatureName + ", " + placeMark.SubLocality + ", " + placeMark.Locality + ", " + placeMark.CountryName;
                }
                return String.Empty;
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
        async Task ConfirmAddress()
        {
            // The address saved is whatever PickupText holds, whether or not a place was selected.
            Root.Instance.UserSampleCollectionAddress = PickupText;
            await NavigationService.RemoveLastFromBackStackAsync();
        }
    }
}
