/*
 * Xamarin.Forms page whose content comes entirely from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingDoneView : ContentPage
    {
        public OnboardingDoneView()
        {
            // Builds the controls declared in the XAML.
            InitializeComponent();
        }
    }
}
