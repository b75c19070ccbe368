/*
 * Home page that, on each appearance, copies the shared cart count into its view model and signals
 * that the signed-in name changed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPatient.ViewModels;

namespace IPatient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UpdatedHomeView : ContentPage
	{
        private UpdatedHomeView homeView;
        private Syncfusion.SfRotator.XForms.SfRotator rotator;

		public UpdatedHomeView()
		{
			InitializeComponent();
            ResourcesHelper.SetAcrylic(false);
        }
        protected override void OnAppearing()
        {
            (this.BindingContext as ViewModels.Base.ViewModelBase).CartCount = ViewModels.Base.Root.Instance.Cart.Count;
            // Raised on the page itself, not on the view model, so only listeners on the page see
            // that SignInUserName changed.
            OnPropertyChanged("SignInUserName");
            base.OnAppearing();
        }
    }
}
