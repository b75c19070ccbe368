/*
 * Code-behind for the home page: it loads the compiled XAML layout, then copies the cart count
 * from Root.Instance into the bound view model each time the page appears.
 */
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        private HomeView homeView;
        private Controls.Header navBar;
        private Syncfusion.SfRotator.XForms.SfRotator rotator;

        public HomeView()
        {
            InitializeComponent();
            ResourcesHelper.SetAcrylic(false);
        }

        /// <summary>
        /// BindingContext must already be a ViewModelBase when the page appears, because the cast
        /// result is used without a null check.
        /// </summary>
        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).CartCount = Root.Instance.Cart.Count;
            base.OnAppearing();
        }

        private sealed partial class CategoryTileTemplate
        {
            internal object[] parentValues;
        }
    }
}
