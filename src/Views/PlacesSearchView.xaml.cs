/*
 * Asks for location permission when the page appears, then hands the device's current coordinates
 * to the view model's DrawPins, on the main thread. The two camera handlers then keep the first
 * pin in context.Pins at the map's centre and copy a place name looked up for that pin into
 * PickupText.
 */
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlacesSearchView : ContentPage
    {
        PlacesSearchViewModel context;
        public PlacesSearchView()
        {
            InitializeComponent();
            // The cast yields null if the XAML-set binding context is some other type, and every
            // handler below dereferences context without a check.
            context = BindingContext as PlacesSearchViewModel;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Because this override is async void, an exception rethrown by updateMap's general
            // catch leaves here rather than returning to a caller.
            await updateMap();
        }

        async Task updateMap()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {

                    // The user is prompted only when the check did not already report Granted; a
                    // second check after the request decides whether to go on.
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }
                if (status != PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert("Location Permission", "Please make sure location service is enabled and permission is granted.", "OK");
                    return;
                }

                var currentLocation = await Geolocation.GetLocationAsync();
                if (currentLocation != null)
                {
                    // DrawPins is queued to the main thread rather than called from wherever the
                    // awaited geolocation call resumed.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        context.DrawPins(new Models.Maps.GooglePlace { Latitude = currentLocation.Latitude, Longitude = currentLocation.Longitude });
                    });
                }
            }
            catch (FeatureNotEnabledException fEx)
            {
                await Application.Current.MainPage.DisplayAlert("Location", "Please make sure location service is enabled.", "OK");
            }
            catch (Exception ex)
            {
                throw;
            }


        }

        // Update Pin Location 
        private void map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            if (context.Pins.Any())
            {
                // When the camera stops, the first pin moves to the camera target, so it stays at
                // the centre of the view.
                context.Pins.FirstOrDefault().Position = new Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
            }
        }

        private async void map_CameraChanged(object sender, CameraChangedEventArgs e)
        {
            try
            {
                if (context.Pins.Any())
                {
                    var currentPin = context.Pins.FirstOrDefault();
                    // A null or empty name leaves PickupText and the autocomplete visibility as
                    // they were.
                    currentPin.Label = await context.GetLocationName(currentPin.Position);
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        context.PickupText = currentPin.Label;
                        OnPropertyChanged(nameof(context.PickupText));
                        context.AutoCompleteResultsVisible = false;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
