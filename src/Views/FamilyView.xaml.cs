/*
 * Page code-behind that passes each switch toggle's new on/off value to the bound view model's
 * toggle command.
 */
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyView : ContentPage
    {
        public FamilyView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Requires BindingContext to be a FamilyViewModel whenever a switch fires.
        /// </summary>
        void switch_Toggled(object sender, ToggledEventArgs e)
        {
            (BindingContext as FamilyViewModel).ToggleCommand.Execute(e.Value);
        }
    }
}
