/*
 * Popup page that displays a caller-supplied view model through data binding; both click handlers
 * only close the topmost popup, with animation.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpTest : Rg.Plugins.Popup.Pages.PopupPage
    {
        public object VM { get; set; }
        public PopUpTest(Object ViewModel)
        {
            VM = ViewModel;
            InitializeComponent();
            // The same view model object is kept in VM and becomes the page's binding context,
            // which its XAML elements inherit.
            BindingContext = ViewModel;
        }
        async void Cart_Clicked(System.Object sender, System.EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
        async void cancel_Clicked(System.Object sender, System.EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }
    }
}
