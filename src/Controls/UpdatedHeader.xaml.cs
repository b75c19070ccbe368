/*
 * Xamarin.Forms content view whose layout is defined in compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatedHeader : ContentView
    {
        public UpdatedHeader()
        {
            // Loads the XAML-declared content; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
