/*
 * Code-behind for the Colors resource dictionary; construction loads its compiled XAML entries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Colors : ResourceDictionary
    {
        public Colors()
        {
            InitializeComponent();
        }
    }
}
