/*
 * Shows locations either on a map or in a list, switched by a segmented control, and lets a tapped
 * map icon on a list card jump back to the map and center it on that card's location. The list's
 * item template is built in code from a nested card template that holds references to this page
 * and the list.
 */
using IPatient.Models.Location;
using IPatient.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallView : ContentPage
    {
        
        public CallView()
        {            
            InitializeComponent();
            // The card template gets this page and the list view so each generated card can reach
            // them.
            listView.ItemTemplate = new DataTemplate(new LocationCardTemplate { root = this, parentValues = new object[] { listView, this } }.LoadDataTemplate);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void SfSegmentedControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            // Segment 0 shows the map; any other index shows the list.
            if (e.Index == 0)

            {
                mapView.IsVisible = true;
                listView.IsVisible = false;
            }
            else
            {
                mapView.IsVisible = false;
                listView.IsVisible = true;
            }
        }

        private void MapIcon_Tapped(object sender, EventArgs e)
        {
            try
            {
                SegmentControl.SelectedIndex = 0;
                // The tapped icon's binding context is the card's Location.
                Models.Location.Location location = (sender as View).BindingContext as Models.Location.Location;
                var viewModel = BindingContext as CallViewModel;

                // Latitude and longitude are passed through the view model's degree-angle
                // conversion to get numeric coordinates.
                Xamarin.Forms.GoogleMaps.Position position = new Position(viewModel.ConvertDegreeAngleToDouble(location.Latitude), viewModel.ConvertDegreeAngleToDouble(location.Longitude));
                                      
                viewModel.MoveToPositionCommand.Execute(new MoveToLocation
                {
                    Position = position,
                    Radius = 1
                }) ;
            }
            catch (Exception)
            {
            }
           

        }

        private sealed partial class LocationCardTemplate
        {
            /// <summary>
            /// Holds the list view and the page, in that order, as set in the constructor.
            /// </summary>
            internal object[] parentValues;
            internal CallView root;
        }
    }
}
