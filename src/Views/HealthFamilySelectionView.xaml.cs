/*
 * Code-behind for a build-time-compiled XAML page whose only logic loads its markup.
 */
using IPatient.Views;
using Sharpnado.MaterialFrame;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HealthFamilySelectionView: ContentPage
	{
		public HealthFamilySelectionView()
		{
			InitializeComponent();
		}
	}
}
