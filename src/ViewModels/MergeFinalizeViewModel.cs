/*
 * Lets the user pick which of a set of patient records stays as the default when they are merged,
 * then submits that merge request. InitializeAsync copies the passed List<PatientInformation> into
 * fresh objects with all merge flags cleared. Edit marks one copy as the default and stores the
 * other IDs on it, and Merge sends those IDs to the web service. Only after the server returns a
 * positive request ID are the flags copied onto the matching patients in Root.Instance.Currentuser
 * and the user saved. Choices made before that point leave the cache untouched.
 */
namespace IPatient.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using IPatient.Models.Arguments;
    using IPatient.Models.Enums;
    using IPatient.Models.Patient;
    using IPatient.Services.BO;
    using IPatient.Services.Web;
    using IPatient.ViewModels.Base;
    using IPatient.Views;
    using IPatient.Views.PopUps;
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;

    public class MergeFinalizeViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// Resolved from ViewModelLocator. Merge uses it to save the cached user once the request
        /// is accepted.
        /// </summary>
        private IUserService _userService;

        private IWebServices _webService;

        /// <summary>
        /// Holds copies, not the cached patients. It stays null unless InitializeAsync received a
        /// List&lt;PatientInformation&gt;.
        /// </summary>
        private ObservableCollection<PatientInformation> currentpatient;

        #endregion

        #region ICommands

        /// <summary>
        /// A new Command is created on every read. It passes the tapped PatientInformation to Edit.
        /// </summary>
        public ICommand EditCommand => new Command<PatientInformation>(async (PatientInformation a) => await Edit(a));

        /// <summary>
        /// A new Command is created on every read. It starts Merge with no parameter.
        /// </summary>
        public ICommand MergeCommand => new Command(async () => await Merge());

        #endregion

        public override Task InitializeAsync(object navigationData)
        {
            // Any other navigation data leaves Currentpatients unset.
            if (navigationData != null && navigationData is List<PatientInformation>)
            {
                this.Currentpatients = new ObservableCollection<PatientInformation>();
                foreach (var item in navigationData as List<PatientInformation>)
                {
                    // Each copy starts with IsToMerge and IsDefault false and an empty
                    // IsToMergePatients list, so no member is the default until Edit runs.
                    PatientInformation patientInformation = new PatientInformation
                    {
                        AgeSex = item.AgeSex,
                        BloodGroup = item.BloodGroup,
                        CaseCount = item.CaseCount,
                        DateOfBirth = item.DateOfBirth,
                        Email = item.Email,
                        FamilyID = item.FamilyID,
                        FamilyRelation = item.FamilyRelation,
                        FHName = item.FHName,
                        FirstName = item.FirstName,
                        FullName = item.FullName,
                        ID = item.ID,
                        IsToMerge = false,
                        LastName = item.LastName,
                        LatestCaseDate = item.LatestCaseDate,
                        Location = item.Location,
                        MaritalStatus = item.MaritalStatus,
                        MaritalStatusDescription = item.MaritalStatusDescription,
                        Mobile = item.Mobile,
                        PatientNumber = item.PatientNumber,
                        Phone = item.Phone,
                        RelationDescription = item.RelationDescription,
                        Sex = item.Sex,
                        UserID = item.UserID,
                        IsDefault = false,
                        IsToMergePatients = new List<long>()
                    };
                    this.Currentpatients.Add(patientInformation);
                }
            }

            return base.InitializeAsync(navigationData);
        }
        public MergeFinalizeViewModel(IWebServices webServices)
        {
            _webService = webServices;
            _userService = ViewModelLocator.Resolve<IUserService>();
        }

        public ObservableCollection<PatientInformation> Currentpatients
        {
            get
            {
                return this.currentpatient;
            }

            set
            {
                this.currentpatient = value;
                this.OnPropertyChanged(nameof(this.Currentpatients));
            }
        }

        #region Methods
        /// <summary>
        /// Makes the given patient the only default. Every copy is first set to IsToMerge true with
        /// no default, then the chosen one is set back to not merged and given the IDs of all the
        /// others. With IDs 1, 2 and 3 and patient 2 chosen, 2 gets IsDefault true and
        /// IsToMergePatients [1, 3], while 1 and 3 keep IsToMerge true. Choosing again simply
        /// repeats the reset.
        /// </summary>
        private async Task Edit(PatientInformation patient)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                foreach (var item in this.Currentpatients)
                {
                    item.IsToMerge = true;
                    item.IsDefault = false;
                    item.IsToMergePatients = new List<long>();
                }
                // Matched by ID, so the command parameter need not be the same object as the list
                // item.
                var selected = this.Currentpatients.FirstOrDefault(t => t.ID == patient.ID);
                selected.IsToMerge = false;
                selected.IsDefault = true;
                selected.IsToMergePatients = this.Currentpatients.Where(t => t.ID != patient.ID).Select(t => t.ID)?.ToList();
                // Raised for the collection as a whole, because only item properties changed, not
                // its membership.
                this.OnPropertyChanged(nameof(this.Currentpatients));
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Submits the merge for the default copy. On success it writes the chosen flags onto the
        /// cached patients and saves the user. A missing default, no connection or a rejected
        /// request only shows a popup.
        /// </summary>
        private async Task Merge()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                string message = string.Empty;
                // Takes the mobile of the first cached patient for the audit names; it throws if
                // the user or the patient list is missing, which the catch reports.
                string parentNumber = Root.Instance.Currentuser.Patients.FirstOrDefault().Mobile;
                if (IsConnected)
                {
                    // A default must have been chosen through Edit; without one, the user is asked
                    // to choose.
                    if (this.Currentpatients.Any(t => t.IsDefault))
                    {
                        var defaultUser = this.Currentpatients.FirstOrDefault(t => t.IsDefault);
                        // These IDs become the ToMerged text, so [1, 3] is sent as "1,3".
                        var mergedIds = defaultUser.IsToMergePatients;
                        // CreatedBy and ModifiedBy are both "AppUser-", the first cached patient's
                        // mobile, "-" and the default member's full name. RequestStatus starts at
                        // 0.
                        PatientMergeRequest input = new PatientMergeRequest
                        {
                            PatientId = defaultUser.ID,
                            Comments = string.Empty,
                            ModifiedBy = "AppUser-" + parentNumber + "-" + defaultUser.FullName,
                            ModifiedDate = DateTime.Now,
                            RequestStatus = 0,
                            ToMerged = string.Join<long>(",", mergedIds),
                            CreatedBy = "AppUser-" + parentNumber + "-" + defaultUser.FullName,
                            CreatedDate = DateTime.Now
                        };
                        var data = await _webService.RequestForMerge(input);
                        // A null response or a RequestId of zero or below counts as failure.
                        if (data != null && data.RequestId > 0)
                        {
                            UserDialogs.Instance.HideLoading();
                            foreach (var item in this.Currentpatients)
                            {
                                // Copies are matched to cached patients by ID. A copy with no
                                // cached match leaves currentSelected null, and the catch then
                                // shows the error popup.
                                var currentSelected = Root.Instance.Currentuser.Patients.FirstOrDefault(t => t.ID == item.ID);
                                currentSelected.IsDefault = item.IsDefault;
                                currentSelected.IsToMerge = item.IsToMerge;
                                currentSelected.IsToMergePatients = item.IsToMergePatients;
                            }
                            // Saves the updated cached user only after every flag has been copied.
                            await _userService.AddUser(Root.Instance.Currentuser);
                            // Raises a change notification named Currentuser on this view model.
                            this.OnPropertyChanged(nameof(Root.Instance.Currentuser));
                            message = $"Merge request for Mr./Miss. {defaultUser.FullName} is submitted";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Sucess) { BindingContext = this });
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            message = "Something went wrong please try again later.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                        }
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        message = "Please choose one member as default";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
                    }
                }
                else
                {
                    // The indicator stays visible here until finally hides it, because this branch
                    // does not hide it first.
                    message = "Please make sure you are connected to Internet.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                await PopupNavigation.Instance.PushAsync(new PromptMessage("Something went wrong please try again later.", PropmptType.Error) { BindingContext = this });
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion
    }
}
