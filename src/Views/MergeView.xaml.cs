/*
 * Page where toggling any bound checkbox passes that row's PatientInformation to the page view
 * model's EditCommand.
 */
using IPatient.Models.Patient;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeView : ContentPage
    {
        public MergeView()
        {
            InitializeComponent();
        }

        private void checkBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Runs on both check and uncheck; a sender without PatientInformation context gives
            // null, which is still passed on.
            var dataItem = (sender as CheckBox)?.BindingContext as PatientInformation;
            (BindingContext as MergeViewModel).EditCommand.Execute(dataItem);
        }
    }
}
