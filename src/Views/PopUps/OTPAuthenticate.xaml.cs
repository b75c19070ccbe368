/*
 * A popup page whose layout comes from its XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPAuthenticate : Rg.Plugins.Popup.Pages.PopupPage
    {
        public OTPAuthenticate()
        {
            // Builds the controls declared in the XAML; without this call the popup would be
            // empty.
            InitializeComponent();
        }
    }
}
