/*
 * Navigation page that loads its XAML in both constructors, where the second constructor also
 * starts with the given root page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    public partial class CustomNavigationView : NavigationPage
    {
        public CustomNavigationView()
        {
            InitializeComponent();
        }

        public CustomNavigationView(Page root) : base(root)
        { 
            InitializeComponent();
        }
    }
}
