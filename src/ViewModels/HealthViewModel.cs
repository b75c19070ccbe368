/*
 * Offers the health categories; the chosen type string becomes the navigation data of the family
 * selection page, which sends it as the health type with each patient request.
 */
using IPatient.Services.BO;
using IPatient.ViewModels.Base;
using System.Threading.Tasks;
using System.Windows.Input;
using IPatient.Services;
using Xamarin.Forms;
using IPatient.Models.Enums;
using Xamarin.Essentials;
using IPatient.Models.Patient;

namespace IPatient.ViewModels
{
    public class HealthViewModel : ViewModelBase
    {
        public ICommand TypeSelectedCommand => new Command<string>((string a) => TypeSelected(a));

        public HealthViewModel()
        {
        }
        private void TypeSelected(string type)
        {
            NavigationService.NavigateToAsync<HealthFamilySelectionViewModel>(type);
        }
        public async override Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            IsBusy = false;
        }
    }
}
