/*
 * Code-behind for a XAML page that passes each check box toggle to the view model's edit command,
 * along with the patient record bound to that check box.
 */
using IPatient.Models.Patient;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MergeFinalizeView : ContentPage
    {
        public MergeFinalizeView()
        {
            InitializeComponent();
        }

        private void checkBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The record comes from the check box's own binding context, so each check box must be
            // bound to a PatientInformation and the page to a MergeFinalizeViewModel.
            PatientInformation patientInformation = (sender as CheckBox).BindingContext as PatientInformation;
            (BindingContext as MergeFinalizeViewModel).EditCommand.Execute(patientInformation);
        }
    }
}
