/*
 * Compiled XAML page whose code-behind copies the shared cart's count into its bound view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using IPatient.ViewModels.Base;
using IPatient.Resources;
using IPatient.ViewModels;

namespace IPatient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestDetailView : ContentPage
	{
		public TestDetailView()
		{
			InitializeComponent();
		}

        /// <summary>
        /// This runs each time the page appears, so returning to it picks up the current cart
        /// count.
        /// </summary>
        protected override void OnAppearing()
        {
            (BindingContext as ViewModelBase).CartCount = Root.Instance.Cart.Count;
            base.OnAppearing();
        }
    }
}
