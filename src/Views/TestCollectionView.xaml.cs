/*
 * Code-behind for a page that watches an autocomplete control and passes each Test the user picks
 * to the bound view model's AddTestCommand.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPatient.Models.Tests;
using IPatient.ViewModels;
using IPatient.Services;

namespace IPatient.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TestCollectionView : ContentPage
	{
		public TestCollectionView()
		{
			InitializeComponent();
		}

        private void autoComplete_SelectionChanged(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs e)
        {
            var vm = BindingContext as TestCollectionViewModel;
            var picked= (sender as Syncfusion.SfAutoComplete.XForms.SfAutoComplete).SelectedItem as Test;

            // SelectedItem is null when the selection is cleared or when the item is not a Test,
            // and in that case no command runs.
            if (picked != null)
            {
                vm.AddTestCommand.Execute(picked);
            }
        }
    }
}
