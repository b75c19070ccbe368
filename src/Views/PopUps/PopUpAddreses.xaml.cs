/*
 * Shows a popup whose XAML bindings resolve against the view model passed to the constructor,
 * which is also kept in VM. Both button handlers do the same thing: they pop the topmost page off
 * the shared popup navigation stack.
 */
using System;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpAddreses : PopupPage
    {
        public object VM { get; set; }
        public PopUpAddreses(object ViewModel)
        {
            VM = ViewModel;
            InitializeComponent();
            // This assignment comes after InitializeComponent, so the bindings built from the XAML
            // pick up this object.
            BindingContext = ViewModel;

        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private async void cancel_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
