/*
 * Lets the user pick which family members a chosen test applies to, building one Cart entry per
 * family member and pre-marking the ones whose cart already holds this test. When the user
 * confirms, the entries are split by each member's Added flag: marked ones go to the view model's
 * add command and the rest to its remove command. The popup then closes and shows a confirmation
 * prompt. The page is its own binding context.
 */
using IPatient.Models;
using IPatient.Models.Tests;
using IPatient.ViewModels.Base;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace IPatient.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyPopup : PopupPage
    {
        public Test SelectedTest { get; set; }
        public List<Cart> TestToAdd { get; set; }
        public object VM { get; set; }
        public FamilyPopup(object ViewModel, Test selectedTest)
        {
            SelectedTest = selectedTest;
            TestToAdd = new List<Cart>();
            VM = ViewModel;

            foreach (var item in Root.Instance.FamilyMembers)
            {
                // Added is stored on the shared family member objects, so this reset also clears
                // the flag anywhere else it is read. The loop below then sets it again for members
                // that already have this test in the cart.
                item.Added = false;
                TestToAdd.Add(new Cart() { Family = item, Test = selectedTest});
            }

            var itemsAdded = Root.Instance.Cart.Where(t => t.Test.ID == selectedTest.ID && t.Family != null);
            if (itemsAdded != null)
                foreach (var item in itemsAdded)
                {
                    // A cart entry whose family member is no longer in Root.Instance.FamilyMembers
                    // (e.g. one marked to merge) has no switch here and is skipped.
                    var member = TestToAdd.FirstOrDefault(t => t.Family.PatientID == item.Family.PatientID);
                    if (member != null)
                        member.Family.Added = true;
                }

            InitializeComponent();
            BindingContext = this;
        }

        private void switch_Toggled(object sender, ToggledEventArgs e)
        {
            
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if(TestToAdd.Any())
            {
                var vm = VM as ViewModelBase;

                // Each entry lands in exactly one list. For example, with member A switched on and
                // member B off, A is added and B is removed, even if B was never in the cart.
                var familyAdded = TestToAdd.Where(t => t.Family.Added).ToList();
                var familyRemoved = TestToAdd.Where(t => !t.Family.Added).ToList();

                // VM has to be a ViewModelBase for these commands to run, and the add command runs
                // before the remove command.
                vm.AddToCartCommand.Execute(familyAdded);
                vm.RemoveCartCommand.Execute(familyRemoved);

                OnPropertyChanged("CartCount");
                await PopupNavigation.Instance.PopAsync(true);

                // The prompt is pushed after this popup is popped, and it uses the same view model
                // as its binding context.
                await PopupNavigation.Instance.PushAsync(new PromptMessage(IPatient.Resources.Messages.CartUpdated, Models.Enums.PropmptType.Prompt) { BindingContext = vm }, true);
            }
            
        }

        private async void cancel_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
