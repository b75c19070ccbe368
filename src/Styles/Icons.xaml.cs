/*
 * Resource dictionary whose XAML is compiled at build time and loaded on construction.
 */
using Xamarin.Forms.Xaml;

namespace IPatient.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Icons : Xamarin.Forms.ResourceDictionary
    {
        public Icons()
        {
            // Adds the XAML-declared resources; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
