using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Controls
{
    /// <summary>
    /// The cart glyph with the number of items; a tap runs the page's ViewCartCommand.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartIcon : ContentView
    {
        public CartIcon()
        {
            InitializeComponent();
        }
    }
}
