/*
 * Shows the signed-in user's family members and lets each member's relationship be changed. Three
 * places rebuild the visible list the same way: InitializeAsync, each "UserAdded" message, and a
 * successful Edit. Each takes the cached patients on Root.Instance.Currentuser that are not
 * flagged IsToMerge and sorts them by FullName. Edit sends the new relation to the web service,
 * then writes the updated member back into the cached user. It saves that user through the user
 * service and rebuilds the list, so the cache and the screen match.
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

    /// <summary>
    /// manage your family
    /// </summary>
    public class ManageFamilyViewModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from ViewModelLocator in the constructor rather than injected. Edit uses it to
        /// persist the whole cached user after a relation change.
        /// </summary>
        private IUserService _userService;

        private IWebServices _webService;

        /// <summary>
        /// Backing field for Currentpatients. It is null until InitializeAsync assigns a new
        /// collection, so Edit relies on InitializeAsync having run first.
        /// </summary>
        private ObservableCollection<PatientInfo> currentpatient;

        private PatientInfo selectedPatientInfo;

        #region ICommands

        /// <summary>
        /// A new Command is created on every read of this property. It passes the bound PatientInfo
        /// to Edit.
        /// </summary>
        public ICommand EditCommand => new Command<PatientInfo>(async (PatientInfo a) => await Edit(a));

        #endregion

        public override Task InitializeAsync(object navigationData)
        {
            // Starts from an empty collection, so the screen shows nothing when there is no
            // current user or the user has no patients.
            this.Currentpatients = new ObservableCollection<PatientInfo>();
            if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
            {
                // Members flagged IsToMerge are hidden. Ordering reads FullName by reflection on
                // each item's runtime type, and ToList takes a snapshot before items are added.
                foreach (var item in Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).OrderBy(x => x.GetType()
                   .GetProperty("FullName")
                   .GetValue(x, null)).ToList())
                {
                    this.Currentpatients.Add(item);
                }
            }

            // A "UserAdded" message from any ViewModelBase rebuilds the list from the cache. The
            // existing collection is cleared and refilled in place rather than replaced, and
            // PropertyChanged is raised once at the end.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserAdded", args =>
            {
                if (this.Currentpatients.Any())
                {
                    this.Currentpatients.Clear();
                }

                if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
                {
                    foreach (var item in Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).OrderBy(x => x.GetType()
                        .GetProperty("FullName")
                        .GetValue(x, null)).ToList())
                    {
                        this.Currentpatients.Add(item);
                    }
                }

                this.OnPropertyChanged(nameof(this.Currentpatients));
            });
            return base.InitializeAsync(navigationData);
        }

        public ManageFamilyViewModel(IWebServices webServices)
        {
            _webService = webServices;
            _userService = ViewModelLocator.Resolve<IUserService>();
        }

        public ObservableCollection<PatientInfo> Currentpatients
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

        /// <summary>
        /// Lists the names of every Relations value and is recomputed on each read. Edit parses
        /// RelationDescription back with Enum.Parse, so any name from this list parses to its own
        /// value.
        /// </summary>
        public List<string> RelationshipList => Enum.GetValues(typeof(Relations)).Cast<Relations>().Select(t => t.ToString()).ToList();

        public PatientInfo SelectedPatientInfo
        {
            get
            {
                return this.selectedPatientInfo;
            }

            set
            {
                this.selectedPatientInfo = value;
                this.OnPropertyChanged(nameof(this.SelectedPatientInfo));
            }
        }

        /// <summary>
        /// Saves one member's relationship to the server, then replaces that member in the cached
        /// user, persists it and rebuilds the list. Failures inside the try show the update error,
        /// and the loading indicator is always hidden.
        /// </summary>
        private async Task Edit(PatientInfo patient)
        {
            try
            {
                // The loading indicator is shown before the connectivity check, so the offline
                // prompt also runs through finally, which hides it.
                UserDialogs.Instance.ShowLoading();
                if (IsConnected)
                {
                    if (Root.Instance.Currentuser != null && Root.Instance.Currentuser.Patients.Any())
                    {
                        // Selects cached, non-merge members already described as Self. The query
                        // is lazy, so it reflects the cache at the moment Count runs.
                        var existingSelf = Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge && t.RelationDescription == Relations.Self.ToString());
                        if (patient.RelationDescription == Relations.Self.ToString())
                        {
                            // More than one Self is rejected; exactly one lets the edit go ahead.
                            // If patient is the same object as the cached member, its new Self
                            // description is already part of this count.
                            if (existingSelf != null && existingSelf.Any() && existingSelf.Count() > 1)
                            {
                                // Clears the rejected "Self" on the cached member so it cannot be
                                // saved; assumes the member is in Patients, otherwise this throws
                                // and the catch shows the update error.
                                Root.Instance.Currentuser.Patients.FirstOrDefault(t => t.ID == patient.ID).RelationDescription = string.Empty;
                                string message = "you can mark one member of your family as self."; await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
                                return;
                            }
                        }

                        // Throws for an empty or unknown description, including the one just
                        // cleared above; the catch shows the update error.
                        var relation = (Relations)Enum.Parse(typeof(Relations), patient.RelationDescription);
                        // A Self relation also sends FamilyID set to the member's own ID, while
                        // other relations send only ID and FamilyRelation. FamilyRelation is the
                        // enum's integer value as text, so an underlying value of 2 is sent as
                        // "2".
                        var arg = patient.RelationDescription == Relations.Self.ToString() ? new PatientInfoArgument
                        {
                            ID = patient.ID,
                            FamilyRelation = $"{(int)relation}",
                            FamilyID = patient.ID
                        } : new PatientInfoArgument
                        {
                            ID = patient.ID,
                            FamilyRelation = $"{(int)relation}"
                        };
                        // Only a true result from RelationShipStatus changes the cache. False
                        // shows the retry prompt instead.
                        if (await this._webService.RelationShipStatus(arg))
                        {
                            // The cached entry with the same ID is removed and the passed patient
                            // is appended in its place. Its position in Patients changes, but the
                            // sorted rebuild below hides that.
                            var selected = Root.Instance.Currentuser.Patients.FirstOrDefault(t => t.ID == patient.ID);
                            Root.Instance.Currentuser.Patients.Remove(selected);

                            // Stores the numeric relation on the member, so the saved user carries
                            // the same code that was sent to the server.
                            patient.FamilyRelation = $"{(int)relation}";
                            Root.Instance.Currentuser.Patients.Add(patient);

                            // Persists the whole cached user before the list is rebuilt.
                            await _userService.AddUser(Root.Instance.Currentuser);
                            // The rebuild is posted to the main thread because it changes a bound
                            // collection after an await.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                this.Currentpatients.Clear();
                                foreach (var item in Root.Instance.Currentuser.Patients.Where(t => !t.IsToMerge).OrderBy(x => x.GetType()
                                 .GetProperty("FullName")
                                 .GetValue(x, null)).ToList())
                                {
                                    this.Currentpatients.Add(item);
                                }

                                this.OnPropertyChanged(nameof(Currentpatients));
                            });                            
                        }
                        else
                        {
                            string message = "Unable to update relation. Please try again later.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
                        }
                    }
                }
                else
                {
                    string message = "Please make sure you are connected to Internet."; await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
                }
            }
            catch (Exception)
            {
                // Hides the indicator before the error popup is pushed; finally hides it again
                // afterwards.
                UserDialogs.Instance.HideLoading();
                string message = "Unable to update relation. Please try again later.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Prompt) { BindingContext = this });
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
