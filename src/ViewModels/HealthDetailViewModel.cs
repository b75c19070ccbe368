/*
 * Holds one patient's health-tracking data and swaps it when the user picks another track type.
 * InitializeAsync takes the patient ID and initial data from navigation and chooses the first
 * segment whose track exists. Later, TypeSelectedCommand calls TypeSelected, which asks the web
 * service for that type using the stored ID. So InitializeAsync must run first, or requests go out
 * with ID 0.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using IPatient.Models.HealthTrack;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class HealthDetailViewModel : ViewModelBase
    {
        private IWebServices _webService;
        /// <summary>
        /// Segment order: 0 sugar, 1 blood pressure, 2 weight, 3 medicines.
        /// </summary>
        int segmentSelectedIndex;
        PatientHealthTrack patientHealth;
        long patientID;
        public ICommand TypeSelectedCommand =>
          new Command<string>(a =>
          {
              TypeSelected(a);
          });

        public int SegmentSelectedIndex
        {
            get
            {
                return segmentSelectedIndex;
            }
            set
            {
                segmentSelectedIndex = value;
                OnPropertyChanged(nameof(SegmentSelectedIndex));
            }
        }

        public PatientHealthTrack PatientHealth
        {
            get
            {
                return patientHealth;
            }
            set
            {
                patientHealth = value;
                OnPropertyChanged(nameof(PatientHealth));
            }
        }
        public HealthDetailViewModel(IWebServices webServices)
        {
            _webService = webServices;
        }

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            // If every track is null, or the data is not a patient's ID with its
            // PatientHealthTrack, SegmentSelectedIndex keeps its previous value.
            if (navigationData is Tuple<long, PatientHealthTrack> data)
            {
                patientID = data.Item1;
                PatientHealth = data.Item2;
                // The first non-null track wins; for example, sugar null and BP set selects 1 even
                // if weight is also set.
                if (PatientHealth.TrackSugar != null)
                {
                    SegmentSelectedIndex = 0;
                }
                else if (PatientHealth.TrackBP != null)
                {
                    SegmentSelectedIndex = 1;
                }
                else if (PatientHealth.TrackWeight != null)
                {
                    SegmentSelectedIndex = 2;
                }
                else if (PatientHealth.TrackMedicines != null)
                {
                    SegmentSelectedIndex = 3;
                }
            }

            IsBusy = false;
        }

        /// <summary>
        /// async void, so callers cannot await it; a failed request is swallowed and PatientHealth
        /// keeps its old value.
        /// </summary>
        private async void TypeSelected(string type)
        {
            try
            {
                // The ID is sent as a string, such as "42" for 42, and the result replaces the
                // whole PatientHealth object.
                PatientHealth = await _webService.GetPatientHealth(patientID.ToString(), type);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
