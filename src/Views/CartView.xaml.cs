/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartView : ContentPage
    {
        public CartView()
        {
            // Creates the controls declared in XAML; they are unset before this call.
            InitializeComponent();
        }
    }
}
