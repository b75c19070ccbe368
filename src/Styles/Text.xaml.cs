/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace iPatient.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Text: ResourceDictionary
    {
        public Text()
        {
            // Fills the dictionary with the resources declared in its XAML markup.
            InitializeComponent();
        }
    }
}
