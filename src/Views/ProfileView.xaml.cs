/*
 * Code-behind for the profile page; its constructor only loads the compiled XAML and sets no
 * BindingContext.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ContentPage
    {
        public ProfileView()
        {
            InitializeComponent();
        }
    }
}
