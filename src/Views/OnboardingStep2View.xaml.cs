/*
 * Code-behind for a content page whose XAML is compiled at build time; its constructor only loads
 * that markup.
 */
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingStep2View : ContentPage
    {
        public OnboardingStep2View()
        {
            // Builds the controls declared in the XAML; without this call the page would have no
            // content.
            InitializeComponent();
        }
    }
}
