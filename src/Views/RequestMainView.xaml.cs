/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RequestMainView : ContentPage
    {
        public RequestMainView()
        {
            // Builds the XAML controls; named elements are unset before this.
            InitializeComponent();
        }
    }
}
