/*
 * Code-behind for a travel request page that keeps the first map pin at the camera's center and
 * turns its position into a pickup address on the view model. When the camera idles, the pin moves
 * to the camera target. When the camera changes, the pin's position is resolved to a place name,
 * and a non-empty name sets the selected position and pickup text and hides autocomplete results.
 */
using IPatient.ViewModels;
using Syncfusion.XForms.Buttons;
using System;
using System.Linq;
using Thickness = Xamarin.Forms.Thickness;

namespace IPatient.Views
{
    public partial class TravelRequestView
    {
        HomeServiceRequestViewModel Context;
        public TravelRequestView()
        {
            InitializeComponent();
            // Read once after InitializeComponent, so the handlers use whatever binding context
            // the XAML set up.
            Context = BindingContext as HomeServiceRequestViewModel;
        }
        protected override void OnDisappearing()
        {
            // Clears the shared root address each time the page is left.
            ViewModels.Base.Root.Instance.UserSampleCollectionAddress = string.Empty;
            base.OnDisappearing();
        }
        private void map_CameraIdled(object sender, Xamarin.Forms.GoogleMaps.CameraIdledEventArgs e)
        {
            if (Context.Pins.Any())
            {
                var pin = Context.Pins.FirstOrDefault();
                pin.Position = new Xamarin.Forms.GoogleMaps.Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
            }
        }

        private async void map_CameraChanged(object sender, Xamarin.Forms.GoogleMaps.CameraChangedEventArgs e)
        {
            try
            {
                if (Context.Pins.Any())
                {
                    var currentPin = Context.Pins.FirstOrDefault();
                    // Looks up the position last set by the idle handler, and the empty catch
                    // discards any exception here.
                    currentPin.Label = await Context.GetLocationName(currentPin.Position);
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        Context.SelectedPosition = new Models.Arguments.Position { Latitude = currentPin.Position.Latitude, Longitude = currentPin.Position.Longitude };
                        Context.PickupText = currentPin.Label;
                        OnPropertyChanged(nameof(Context.PickupText));
                        Context.AutoCompleteResultsVisible = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void DatePicker_DateSelected(object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
           
        }
    }
}
