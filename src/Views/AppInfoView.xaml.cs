/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using IPatient.ViewModels.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppInfoView : ContentPage
    {
        public AppInfoView()
        {
            // Loads the page's XAML layout, so it must run first in the constructor.
            InitializeComponent();
        }
    }
}
