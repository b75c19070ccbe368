/*
 * Loads the page's compiled XAML layout, then passes the page's navigation to its CaseViewModel
 * binding context.
 */
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaseView : ContentPage
    {
        public CaseView()
        {
            InitializeComponent();
            (BindingContext as CaseViewModel).Navigation = Navigation;
        }
    }
}
