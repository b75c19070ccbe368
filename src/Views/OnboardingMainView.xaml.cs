/*
 * Shows a Xamarin.Forms page whose layout comes from its compiled XAML; appearing adds nothing
 * beyond the base page behavior.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using System.Runtime.CompilerServices;
using System.Xml.XPath;
using IPatient.Services;
using System.Net.Http;
using System.Net.Http.Headers;
using IPatient.Resources;
using Newtonsoft.Json;
using Acr.UserDialogs;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnboardingMainView : ContentPage
    {
        public OnboardingMainView()
        {
            // Builds the controls declared in the paired XAML, so named elements stay unset until
            // this call returns.
            InitializeComponent();
           

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
        }
    }
}
