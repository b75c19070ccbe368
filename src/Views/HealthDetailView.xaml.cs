/*
 * Code-behind for a health detail page that turns the selected segment's index into a category
 * name and passes it to the bound view model's TypeSelectedCommand.
 */
using IPatient.ViewModels;
using Syncfusion.XForms.Buttons;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthDetailView : ContentPage
    {   
        public HealthDetailView()
        {
            InitializeComponent();
        }

        private void segmentControl_SelectionChanged(object sender, Syncfusion.XForms.Buttons.SelectionChangedEventArgs e)
        {
            // Any index other than 0 to 3 keeps this empty string, and the command still runs with
            // it.
            string type = string.Empty;
            // Segments 0 to 3 map in order to Sugar, BP, Weight and Medicine, so index 2 sends
            // "Weight".
            if (e.Index == 0)
                type = "Sugar";
            else if (e.Index == 1)
                type = "BP";
            else if (e.Index == 2)
                type = "Weight";
            else if (e.Index == 3)
                type = "Medicine";
            (BindingContext as HealthDetailViewModel).TypeSelectedCommand.Execute(type);
        }
    }
}
