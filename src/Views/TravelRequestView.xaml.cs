using IPatient.ViewModels;
using Syncfusion.XForms.Buttons;
using System;
using System.Linq;
using Thickness = Xamarin.Forms.Thickness;

namespace IPatient.Views
{
    public partial class TravelRequestView
    {
        /// <summary>
        /// Set once from the BindingContext at construction: the auto-wired TravelRequestViewModel.
        /// </summary>
        TravelRequestViewModel Context;
        public TravelRequestView()
        {
            InitializeComponent();
            Context = BindingContext as TravelRequestViewModel;
        }
        protected override void OnDisappearing()
        {
            // Leaving the screen clears the shared sample-collection address, so the next screen
            // does not reuse this pickup.
            ViewModels.Base.Root.Instance.UserSampleCollectionAddress = string.Empty;
            base.OnDisappearing();
        }
        private void DatePicker_DateSelected(object sender, Xamarin.Forms.DateChangedEventArgs e)
        {
           
        }
    }
}
