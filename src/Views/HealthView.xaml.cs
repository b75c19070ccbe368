/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using IPatient.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthView : ContentPage
    {
        public HealthView()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
