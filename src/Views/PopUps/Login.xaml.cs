using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Sets no BindingContext; the caller must supply one for the login bindings.
        /// </summary>
        public Login()
        {
            InitializeComponent();
        }
    }
}
