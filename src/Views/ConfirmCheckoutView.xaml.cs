using System;
using System.Linq;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    /// <summary>
    /// Class ConfirmCheckoutView.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmCheckoutView : ContentPage
    {
        /// <summary>
        /// The context
        /// </summary>
        ConfirmCheckoutViewModel Context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmCheckoutView" /> class.
        /// </summary>
        public ConfirmCheckoutView()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(testSummary, CreateTestSummaryTemplate());
            placesList.ItemTemplate = CreatePlaceSuggestionTemplate();
            // BindingContext is read right after InitializeComponent, so it must be set by the
            // XAML; if it is unset or another type, Context is null and the camera handlers below
            // throw.
            Context = BindingContext as ConfirmCheckoutViewModel;
        }

        /// <summary>
        /// Handles the CameraIdled event of the map control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CameraIdledEventArgs" /> instance containing the event data.</param>
        private void map_CameraIdled(object sender, CameraIdledEventArgs e)
        {
            if (Context.Pins.Any())
            {
                Context.Pins.FirstOrDefault().Position = new Position(e.Position.Target.Latitude, e.Position.Target.Longitude);
            }
        }

        /// <summary>
        /// Handles the CameraChanged event of the map control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CameraChangedEventArgs"/> instance containing the event data.</param>
        private async void map_CameraChanged(object sender, CameraChangedEventArgs e)
        {
            // Any failure, including the lookup, is swallowed, since an exception escaping an
            // async void handler is not caught by the caller.
            try
            {
                if (Context.Pins.Any())
                {
                    var currentPin = Context.Pins.FirstOrDefault();
                    currentPin.Label = await Context.GetLocationName(e.Position.Target);
                    // An empty or null name leaves the earlier selected position and pickup text
                    // unchanged.
                    if (!string.IsNullOrEmpty(currentPin.Label))
                    {
                        Context.SelectedPosition = new IPatient.Models.Arguments.Position()
                        {
                            Latitude = e.Position.Target.Latitude,
                            Longitude = e.Position.Target.Longitude
                        };
                        Context.PickupText = currentPin.Label;
                        // Raises the change on this page, not on the view model, so only bindings
                        // whose source is the page see it.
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
