/*
 * A Xamarin.Forms page that copies the shared cart's item count into its view model's CartCount
 * each time the page appears.
 */
using IPatient.Resources;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestView : ContentPage
    {
        public TestView()
        {
            InitializeComponent();

        }
        /// <summary>
        /// This runs on every appearance, not only the first, so the count is refreshed whenever
        /// the user returns to this page.
        /// </summary>
        protected override void OnAppearing()
        {            
            (BindingContext as ViewModelBase).CartCount = Root.Instance.Cart.Count;
            base.OnAppearing();
        }
    }
}
