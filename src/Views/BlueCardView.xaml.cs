/*
 * Backs a XAML page compiled at build time, and its constructor only builds the content declared
 * in that markup.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlueCardView : ContentPage
    {
        public BlueCardView()
        {
            // Builds the page from its markup, so named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
