/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingProcessingView : ContentPage
    {
        public OnboardingProcessingView()
        {
            // Builds the XAML-defined controls, which are unavailable before this call.
            InitializeComponent();
        }
    }
}
