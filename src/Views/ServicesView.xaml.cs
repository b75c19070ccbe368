/*
 * Each time the page appears, it asks its ServicesViewModel binding context to refresh, then runs
 * the base appearing logic.
 */
using FFImageLoading.Forms;
using IPatient.Models;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicesView : ContentPage
    {
        public ServicesView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            // If the binding context is unset or of another type, the cast gives null and the
            // refresh is skipped rather than throwing.
            var viewModel = BindingContext as ServicesViewModel;
            viewModel?.UpdateUI();
            base.OnAppearing();
        }
    }
}
