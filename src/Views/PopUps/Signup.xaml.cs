/*
 * A popup page with no behaviour of its own; its content comes entirely from compiled XAML.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Signup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public Signup()
        {
            // Builds the controls declared in the paired XAML, so nothing on the page exists
            // before this call.
            InitializeComponent();
        }
    }
}
