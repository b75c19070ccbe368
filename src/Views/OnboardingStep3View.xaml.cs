/*
 * Xamarin.Forms page code-behind whose only work is loading its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingStep3View : ContentPage
    {
        public OnboardingStep3View()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
        }
    }
}
