/*
 * Page that, whenever it appears, recolors the app's navigation bar to white with black text.
 */
using IPatient.Resources;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingStep1View : ContentPage
    {
        public OnboardingStep1View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws InvalidCastException unless the app's MainPage is a NavigationPage; the colors
        /// stay for later pages until something changes them.
        /// </summary>
        protected override void OnAppearing()
        {
            ((NavigationPage)App.Current.MainPage).BarBackgroundColor = Color.White;
            ((NavigationPage)App.Current.MainPage).BarTextColor = Color.Black;
            base.OnAppearing();
        }
    }
}
