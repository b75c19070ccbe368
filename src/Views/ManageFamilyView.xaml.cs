using System;
using System.Linq;
using IPatient.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPatient.Models.Patient;
using IPatient;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageFamilyView : ContentPage
    {
        public ManageFamilyView()
        {
            InitializeComponent();
        }
                
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try {
                var label = sender as Label;
                var stack = label?.Parent as StackLayout;
                // The picker is the only hidden child in the row's StackLayout, so this finds it;
                // focusing it opens the relationship list without showing the picker itself.
                var picker = stack?.Children?.FirstOrDefault(t => !t.IsVisible) as Picker;
                picker?.Focus();
            } catch (Exception) {
            }
        }

        void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs after the selection event returns; copies the chosen item onto this row's
            // PatientInfo, then hands that record to the view model's EditCommand to save. A
            // cleared selection (index -1) has no item to copy and saves nothing.
            Device.BeginInvokeOnMainThread(() => {
                var picker = sender as Picker;
                if (picker.SelectedItem == null) return;
                PatientInfo pinfo = picker.BindingContext as PatientInfo;

                var vm = (this.BindingContext as ManageFamilyViewModel);
                pinfo.RelationDescription = picker.SelectedItem.ToString();
                vm.EditCommand.Execute(pinfo);
            });
        }

        /// <summary>
        /// Opens the view model's signup dialog to add a new family member.
        /// </summary>
        void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            (this.BindingContext as ManageFamilyViewModel).ShowSignupDialog();
        }
    }
}
