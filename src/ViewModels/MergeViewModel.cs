/*
 * Lets the user tick two or more family members from the current user's patient list and hands the
 * ticked ones to the merge-finalize screen. InitializeAsync fills Currentpatients with fresh
 * copies of the eligible patients and subscribes to "UserAdded" so the list is rebuilt later. The
 * view's EditCommand runs Edit, which rolls back a tick that breaks one of two rules. MergeCommand
 * checks connectivity and how many items are ticked before navigating. Both commands show a
 * loading indicator that their finally blocks hide.
 */
using Acr.UserDialogs;
using IPatient.Models.Enums;
using IPatient.Models.Patient;
using IPatient.Services.BO;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.ViewModels
{
    public class MergeViewModel : ViewModelBase

    {
        /// <summary>
        /// A new Command is built on each read of the property. The view passes the
        /// PatientInformation as the command parameter, and Edit inspects that object's IsToMerge
        /// flag.
        /// </summary>
        public ICommand EditCommand => new Command<PatientInformation>(async (PatientInformation a) => await Edit(a));
        public ICommand MergeCommand => new Command(async () => await Merge());
        IUserService _userService;
        IWebServices _webService;
        public override Task InitializeAsync(object navigationData)
        {
            // A fresh collection is assigned through the setter, so bound views are notified and
            // items from an earlier call are dropped.
            Currentpatients = new ObservableCollection<PatientInformation>();

            
            
                // When there is no current user, or the user has no patients, nothing is added and
                // the list stays empty.
                if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
                {
                    // Only patients not flagged IsToMerge and not marked default are listed. They
                    // are sorted by FullName, read by reflection on each item's runtime type; the
                    // key is typed object, so the default comparer decides the order.
                    foreach (var current in Root.Instance.Currentuser.Patients.Where(t => t.IsToMerge == false 
                    && t.IsDefault==false).OrderBy(x => x.GetType().GetProperty("FullName").GetValue(x, null)).ToList())
                    {

                        // Each entry is a new object with IsToMerge reset to false, so ticks made
                        // on this screen set flags on these copies rather than on the objects in
                        // Root.Instance.Currentuser.Patients.
                        var copy = new PatientInformation
                        {
                            AgeSex = current.AgeSex,
                            BloodGroup = current.BloodGroup,
                            CaseCount = current.CaseCount,
                            DateOfBirth = current.DateOfBirth,
                            Email = current.Email,
                            FamilyID = current.FamilyID,
                            FamilyRelation = current.FamilyRelation,
                            FHName = current.FHName,
                            FirstName = current.FirstName,
                            FullName = current.FullName,
                            ID = current.ID,
                            IsToMerge = false,
                            LastName = current.LastName,
                            LatestCaseDate = current.LatestCaseDate,
                            Location = current.Location,
                            MaritalStatus = current.MaritalStatus,
                            MaritalStatusDescription = current.MaritalStatusDescription,
                            Mobile = current.Mobile,
                            PatientNumber = current.PatientNumber,
                            Phone = current.Phone,
                            RelationDescription = current.RelationDescription,
                            Sex = current.Sex,
                            UserID = current.UserID,
                            IsDefault =current.IsDefault,
                            IsToMergePatients = current.IsToMergePatients
                        };
                        Currentpatients.Add(copy);
                    }
                }
            
            // Any ViewModelBase sending "UserAdded" triggers a rebuild with the same filter, order
            // and copying as above; the null source argument means the sender is not filtered.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserAdded", (ev) => {
                if (Currentpatients.Any())
                {
                    // The collection is cleared and refilled in place, so bound views keep the
                    // same instance. Any earlier ticks are lost because the new copies start with
                    // IsToMerge false.
                    Currentpatients.Clear();
                }


                if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
                {
                    foreach (var current in Root.Instance.Currentuser.Patients.Where(t => t.IsToMerge == false
                    && t.IsDefault == false).OrderBy(x => x.GetType().GetProperty("FullName").GetValue(x, null)).ToList())
                    {
                        var copy = new PatientInformation
                        {
                            AgeSex = current.AgeSex,
                            BloodGroup = current.BloodGroup,
                            CaseCount = current.CaseCount,
                            DateOfBirth = current.DateOfBirth,
                            Email = current.Email,
                            FamilyID = current.FamilyID,
                            FamilyRelation = current.FamilyRelation,
                            FHName = current.FHName,
                            FirstName = current.FirstName,
                            FullName = current.FullName,
                            ID = current.ID,
                            IsToMerge = false,
                            LastName = current.LastName,
                            LatestCaseDate = current.LatestCaseDate,
                            Location = current.Location,
                            MaritalStatus = current.MaritalStatus,
                            MaritalStatusDescription = current.MaritalStatusDescription,
                            Mobile = current.Mobile,
                            PatientNumber = current.PatientNumber,
                            Phone = current.Phone,
                            RelationDescription = current.RelationDescription,
                            Sex = current.Sex,
                            UserID = current.UserID,
                            IsDefault = current.IsDefault,
                            IsToMergePatients=current.IsToMergePatients
                        };
                        Currentpatients.Add(copy);
                    }
                }

                // Raised in addition to the collection's own add and clear events.
                OnPropertyChanged("Currentpatients");
            }, null);
            return base.InitializeAsync(navigationData);
        }
        /// <summary>
        /// webServices is supplied by the caller, while IUserService is fetched from
        /// ViewModelLocator; both are kept in fields.
        /// </summary>
        public MergeViewModel(IWebServices webServices)
        {
            _webService = webServices;
            _userService = ViewModelLocator.Resolve<IUserService>();

            

        }
        ObservableCollection<PatientInformation> currentpatient;


        public ObservableCollection<PatientInformation> Currentpatients
        {
            get
            {
                return currentpatient;
            }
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
                // Rebuilt from the Relations enum on every read, giving each member's name in
                // ascending order of the underlying values.
                return Enum.GetValues(typeof(Relations)).Cast<Relations>().Select(t => t.ToString()).ToList();
            }
        }

        PatientInfo selectedPatientInfo;
        public PatientInfo SelectedPatientInfo
        {
            get
            {
                return selectedPatientInfo;
            }
            set
            {
                selectedPatientInfo = value;
                OnPropertyChanged("SelectedPatientInfo");
            }
        }

        /// <summary>
        /// Checks the given patient against two rules and rolls back its IsToMerge tick when one
        /// fails. If the flag is false, or both rules pass, the method only shows and hides the
        /// loading indicator.
        /// </summary>
        async Task Edit(PatientInformation patient)
        {

            try
            {
                UserDialogs.Instance.ShowLoading();
                if (patient.IsToMerge == true)
                {
                    // A patient whose IsToMergePatients is non-empty cannot be ticked. The flag is
                    // cleared on the argument and on the list item with the same ID, so the
                    // rollback holds whether or not they are the same object. The loading
                    // indicator is hidden before the prompt is pushed.
                    if (patient.IsToMergePatients.Count > 0)
                    {
                        patient.IsToMerge = false;
                        UserDialogs.Instance.HideLoading();
                        var message = "Merge Request for this member is already in process.";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt)
                        {
                            BindingContext = this
                        }, true);
                        Currentpatients.FirstOrDefault(t => t.ID == patient.ID).IsToMerge = false;
                        OnPropertyChanged("Currentpatients");
                        return;
                    }

                }

                // Rejects a tick whose Sex differs from that of the first other ticked patient.
                // For example, A (male) is ticked, then B (female) becomes the ticked list item:
                // the flagged count is 2 and A's Sex differs, so B is unticked and the prompt
                // appears. With only one item ticked the count is 1 and no comparison is made.
                if (Currentpatients.Count(t => t.IsToMerge) > 1 && patient.IsToMerge == true && Currentpatients.FirstOrDefault(t => t.ID != patient.ID && t.IsToMerge).Sex != patient.Sex)
                {
                    patient.IsToMerge = false;
                    UserDialogs.Instance.HideLoading();
                    var message = "you can merge same members if it has multiple occurrence.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt)
                    {
                        BindingContext = this
                    }, true);
                    Currentpatients.FirstOrDefault(t => t.ID == patient.ID).IsToMerge = false;
                    OnPropertyChanged("Currentpatients");
                    return;

                }

            }
            catch (Exception)
            {
                // The exception is not rethrown; the indicator is hidden here and again in
                // finally.
                UserDialogs.Instance.HideLoading();


            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Navigates to MergeFinalizeViewModel, passing a list of only the ticked copies, when the
        /// device is online and at least two items are ticked. Otherwise it shows a prompt. For
        /// example, three listed items with one ticked give a count of 1, so the "choose multiple
        /// members" prompt is shown.
        /// </summary>
        async Task Merge()
        {

            try
            {
                UserDialogs.Instance.ShowLoading();
                string messsage = string.Empty;
                if (IsConnected)
                {
                    if (Currentpatients.Count(t => t.IsToMerge) > 1)
                    {
                        await NavigationService.NavigateToAsync<MergeFinalizeViewModel>(Currentpatients.Where(t => t.IsToMerge).ToList());
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        messsage = "Please choose multiple members to merge";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(messsage, PropmptType.Prompt)
                        {
                            BindingContext = this
                        }, true);
                    }
                }
                else
                {
                    // Unlike the other prompt, the loading indicator is not hidden before this one
                    // is pushed; finally hides it once the push completes.
                    messsage = "Please make sure you are connected to Internet.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(messsage, PropmptType.Error)
                    {
                        BindingContext = this
                    }, true);
                }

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
    }
}
