/*
 * Shows a loading indicator while the page's WebView navigates and hides it when navigation
 * finishes or the page disappears, but only while the binding context is a WebControlViewModel.
 */
using IPatient.ViewModels;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views

{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebControlView : ContentPage
    {

        /// <summary>
        /// Refilled from BindingContext by each handler, so it holds only the latest cast result,
        /// or null.
        /// </summary>
        WebControlViewModel context;

        public WebControlView()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            context = (BindingContext as WebControlViewModel);
            if(context != null)
            {
                // Clears an indicator left by an unfinished navigation so it does not outlive the
                // page.
                UserDialogs.Instance.HideLoading();                
            }
            base.OnDisappearing();
        }
        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            context = (BindingContext as WebControlViewModel);
            if (context != null)
            {
                // Paired with HideLoading in WebView_Navigated and OnDisappearing.
                UserDialogs.Instance.ShowLoading();
            }
        }

        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            context = (BindingContext as WebControlViewModel);
            if (context != null)
            {
                UserDialogs.Instance.HideLoading();                
            }
        }
    }
}
