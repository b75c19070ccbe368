/*
 * Code-behind for a map page where the user picks a location by panning. When the camera stops,
 * the first pin in the view model's Pins moves to the camera target. When the camera changes, that
 * pin's position is turned into a place name, which becomes the view model's selected position and
 * pickup text. Leaving the page clears a shared address on Root.Instance.
 */
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnSiteServiceRequestView : ContentPage
    {
        HomeServiceRequestViewModel Context;
        public OnSiteServiceRequestView()
        {
            InitializeComponent();
            // Read after InitializeComponent so a BindingContext set by the XAML is already in
            // place; every map handler uses this field.
            this.Context = this.BindingContext as HomeServiceRequestViewModel;
        }

        protected override void OnDisappearing()
        {
            // Cleared each time the page disappears.
            Root.Instance.UserSampleCollectionAddress = string.Empty;
            base.OnDisappearing();
        }

        private void map_CameraIdled(object sender, Xamarin.Forms.GoogleMaps.CameraIdledEventArgs e)
        {
            // Only the first pin follows the camera; with no pins nothing moves.
            if (this.Context.Pins.Any())
            {
                this.Context.Pins.FirstOrDefault().Position = new Xamarin.Forms.GoogleMaps.Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
            }
        }
        private async void map_CameraChanged(object sender, Xamarin.Forms.GoogleMaps.CameraChangedEventArgs e)
        {
            try
            {
                if (this.Context.Pins.Any())
                {
                    var currentPin = this.Context.Pins.FirstOrDefault();
                    currentPin.Label = await this.Context.GetLocationName(currentPin.Position);
                    // A null or empty name leaves the previous selection and pickup text
                    // unchanged.
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        this.Context.SelectedPosition = new Models.Arguments.Position { Latitude = currentPin.Position.Latitude, Longitude = currentPin.Position.Longitude };
                        this.Context.PickupText = currentPin.Label;
                        this.OnPropertyChanged(nameof(this.Context.PickupText));
                        this.Context.AutoCompleteResultsVisible = false;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
           
        }
    }
}
