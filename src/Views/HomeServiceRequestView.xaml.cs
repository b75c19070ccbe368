/*
 * Code-behind for a page where the user picks a pickup location on a map. The constructor sets
 * item templates for two lists and keeps the page's view model as Context. Camera events move the
 * view model's first pin to the map centre, look up a place name for it, and copy the position and
 * name into the view model. Leaving the page clears the shared sample collection address.
 */
using IPatient.Models.Arguments;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;
using DateChangedEventArgs = Xamarin.Forms.DateChangedEventArgs;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeServiceRequestView : ContentPage
    {
        HomeServiceRequestViewModel Context;
        public HomeServiceRequestView()
        {
            InitializeComponent();
            testList.ItemTemplate = new DataTemplate(new TestRowTemplate().LoadDataTemplate);
            placesList.ItemTemplate = CreatePlaceSuggestionTemplate();
            // Context is read once, right after InitializeComponent, so the view model must
            // already be set by the XAML.
            Context = BindingContext as HomeServiceRequestViewModel;
        }

        protected override void OnDisappearing()
        {
            Root.Instance.UserSampleCollectionAddress = string.Empty;
            base.OnDisappearing();
        }


        void map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            // Only the first pin moves, so it tracks the map centre once the camera stops.
            if (Context.Pins.Any())
            {
                Context.Pins.FirstOrDefault().Position = new Xamarin.Forms.GoogleMaps.Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
            }
        }

        /// <summary>
        /// Any exception from the name lookup is caught and ignored; if the lookup throws, the pin
        /// keeps its previous label.
        /// </summary>
        private async void map_CameraChanged(object sender, CameraChangedEventArgs e)
        {
            try
            {
                if (Context.Pins.Any())
                {
                    var currentPin = Context.Pins.FirstOrDefault();
                    currentPin.Label = await Context.GetLocationName(e.Position.Target);
                    // An empty name leaves the selected position and pickup text unchanged.
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        Context.SelectedPosition = new IPatient.Models.Arguments.Position()
                        {
                            Latitude = e.Position.Target.Latitude,
                            Longitude = e.Position.Target.Longitude
                        };

                        Context.PickupText = currentPin.Label;
                        OnPropertyChanged("PickupText");
                        Context.AutoCompleteResultsVisible = false;
                    }
                }
            }
            catch (System.Exception)
            { }
        }

        private void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
        }
    }
}
