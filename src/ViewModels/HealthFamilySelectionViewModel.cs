/*
 * Lists the current user's patients as family members and opens the health detail page for the one
 * picked. InitializeAsync stores the health type passed as navigation data and fills
 * Currentpatients from Root.Instance.Currentuser, so it must run before FamilySelectedCommand
 * fires. Picking a patient sends that patient's ID and the stored health type to the web service.
 * A non-null result is passed on as a tuple of patient ID and result.
 */
using IPatient.Models.Enums;
using IPatient.Models.Patient;
using IPatient.Services.BO;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class HealthFamilySelectionViewModel : ViewModelBase
    {
        private IUserService _userService;

        /// <summary>
        /// Each read of this property builds a new Command; the tapped PatientInfo arrives as the
        /// command parameter.
        /// </summary>
        public ICommand FamilySelectedCommand => new Command<PatientInfo>(async (PatientInfo a) => await FamilySelected(a));
        string healthType;
        public override Task InitializeAsync(object navigationData)
        {
            // ToString on a null navigationData throws, so callers must pass the health type.
            healthType = navigationData.ToString();
            Currentpatients = new ObservableCollection<PatientInfo>();
            if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
            {
                // Patients with IsToMerge set are skipped; the sort reads FullName by reflection,
                // so a runtime type without that property makes GetValue throw.
                foreach (var x in Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).OrderBy(x => x.GetType().GetProperty("FullName").GetValue(x, null)).ToList())
                {
                    Currentpatients.Add(x);
                }
            }
            return base.InitializeAsync(navigationData);
        }
        public HealthFamilySelectionViewModel(IWebServices webServices)
        {
            _webService = webServices;
            _userService = ViewModelLocator.Resolve<IUserService>();
        }
        private IWebServices _webService;
        private ObservableCollection<PatientInfo> currentpatient;

        public ObservableCollection<PatientInfo> Currentpatients
        {
            get { return currentpatient; }
            set
            {
                currentpatient = value;
                OnPropertyChanged("Currentpatients");
            }
        }

        public List<string> RelationshipList
        {
            get
            {
                // Rebuilt on every read as the names of all Relations values, in declaration
                // order.
                return Enum.GetValues(typeof(Relations)).Cast<Relations>().Select(t => t.ToString()).ToList();
            }
        }

        private PatientInfo selectedPatientInfo;

        public PatientInfo SelectedPatientInfo
        {
            get { return selectedPatientInfo; }
            set
            {
                selectedPatientInfo = value;
                OnPropertyChanged("SelectedPatientInfo");
            }
        }

        private async Task FamilySelected(PatientInfo patient)
        {
            IsBusy = true;
            try
            {

                // With a null result no navigation happens; finally clears IsBusy whether the call
                // returns or throws.
                var result = await _webService.GetPatientHealth(patient.ID.ToString(), healthType);
                if (result != null)
                    await NavigationService.NavigateToAsync<HealthDetailViewModel>(Tuple.Create(patient.ID, result));
            }
            catch (Exception)
            {

            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
