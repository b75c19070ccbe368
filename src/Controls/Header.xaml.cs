using Acr.UserDialogs;
using IPatient.ViewModels;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IPatient.ViewModels.Base;
using IPatient.Models.Tests;

namespace IPatient.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Header : ContentView
    {
        public Header()
        {
            InitializeComponent();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
               // The cast throws unless the sender is a SearchBar.
               var keyword = (SearchBar)sender;
                UserDialogs.Instance.ShowLoading();
                var text = keyword.Text ?? string.Empty;
                // Both sides are lower-cased, so "blood" matches "Blood"; an empty text matches
                // every test. At most ten matches are kept, and the list only serves the no-match
                // toast.
                var result = Root.Instance.Tests.Where(c => c.Name.ToLower().Contains(text.ToLower())).Take(10).ToList();
                if (result.Count == 0)
                    UserDialogs.Instance.Toast($"No test found with the name '{text}'");
                UserDialogs.Instance.HideLoading();
        }

         void searchBar_Unfocused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
        }
    }
}
