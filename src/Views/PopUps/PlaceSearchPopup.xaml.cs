using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using IPatient.Models.Maps;
using Xamarin.Forms.GoogleMaps;
using IPatient.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace IPatient.Views.PopUps
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PlaceSearchPopup : PopupPage
    {
        /// <summary>
        /// Holds the binding context cast to the view model, so the handlers below can read and
        /// change its pins and pickup text.
        /// </summary>
        HomeServiceRequestViewModel Context;
        public PlaceSearchPopup (object context)
        {
            InitializeComponent();
            this.BindingContext = context;
            Context = this.BindingContext as HomeServiceRequestViewModel;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the pin is redrawn at the device's current position
            // each time the popup opens.
            await updateMap();
        }

        async Task updateMap()
        {

            var location = await Geolocation.GetLocationAsync();
            // If no location comes back, no pin is drawn here.
            if (location != null) Context.DrawPins(new GooglePlace(null) { Latitude = location.Latitude, Longitude = location.Longitude });


        }

        void map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // When the camera stops, the first pin moves to the camera's target, so it follows the
            // map centre.
            if (Context.Pins.Any())
                Context.Pins.FirstOrDefault().Position = new Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
        }

        async void map_CameraChanged(object sender, CameraChangedEventArgs e)
        {
            // Any exception during the lookup is caught and dropped, so camera movement never ends
            // in an error.
            try
            {
                if (Context.Pins.Any())
                {
                    var currentPin = Context.Pins.FirstOrDefault();
                    // The first pin's label is replaced by the name that the view model returns
                    // for the pin's position.
                    currentPin.Label = await Context.GetLocationName(currentPin.Position);
                    // Only a non-empty name replaces the pickup text and hides the autocomplete
                    // results.
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        Context.PickupText = currentPin.Label;
                        OnPropertyChanged("PickupText");
                        Context.AutoCompleteResultsVisible = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
