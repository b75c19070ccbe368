/*
 * Code-behind for a search page that focuses mainSearchBar when the page is built and again on
 * every appearance, and pops the page off the navigation stack when its tap gesture fires.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Layouts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        public Search()
        {
            InitializeComponent();
            mainSearchBar.Focus();
        }
        protected override void OnAppearing()
        {
            mainSearchBar.Focus();
            base.OnAppearing();
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
    }
}
