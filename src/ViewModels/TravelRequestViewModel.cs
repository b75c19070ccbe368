/*
 * Collects a travel test request for one of the current user's patients and posts it through
 * IWebServices.RequestForTravel. InitializeAsync creates a fresh PatientTravelRequest dated now
 * and loads the selectable family members. It also subscribes to the "UserAdded" message so the
 * list reloads when a patient is added elsewhere. Choosing a family member writes that patient's
 * ID and first name into the request, which the post step then requires. PostExternalOrderRequest
 * checks connectivity and required fields, fills in fixed and audit values, calls the service and
 * reports the outcome in a PromptMessage popup. The loading dialog shown at its start is hidden on
 * each path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using IPatient.Models.Arguments;
using IPatient.Models.Enums;
using IPatient.Models.Patient;
using IPatient.Models.Tests;
using IPatient.Services.Web;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class TravelRequestViewModel : ViewModelBase
    {
        private readonly IWebServices _webService;
        public TravelRequestViewModel(IWebServices webServices)
        {
            _webService = webServices;
        }
        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;

            // A new request is made on each initialize, so anything entered before is discarded.
            // FlightDate starts at the current local time.
            MailArgument = new PatientTravelRequest();
            MailArgument.FlightDate = DateTime.Now;
            IsFamilyAvailble = true;
            // The first list and the refresh after "UserAdded" both skip patients marked IsToMerge.
            FamilMembers = Root.Instance.Currentuser.Patients.Where(t => t.IsToMerge == false).ToList();
            OnPropertyChanged(nameof(MailArgument));

            // The handler accepts any ViewModelBase sender, with this instance as subscriber. It
            // rebuilds the list from Root.Instance.Currentuser each time the message arrives.
            MessagingCenter.Subscribe<ViewModelBase>(this, "UserAdded", (sender) => {
                FamilMembers = Root.Instance.Currentuser.Patients.Where(t => t.IsToMerge == false).ToList();
                OnPropertyChanged(nameof(familMembers));
            }); 
            IsBusy = false;
        }


        bool isFamilyAvailble;
        public bool IsFamilyAvailble { get => isFamilyAvailble; set => SetProperty(ref isFamilyAvailble, value); }

        List<PatientInfo> familMembers;
        public List<PatientInfo> FamilMembers { get => familMembers; set => SetProperty(ref familMembers, value); }

        PatientInfo selectedFamilyMember;
        public PatientInfo SelectedFamilyMember
        {
            get => selectedFamilyMember;
            set
            {
                SetProperty(ref selectedFamilyMember, value);
                // This relies on InitializeAsync having created mailArgument first. Setting null,
                // such as when the picker is cleared, leaves the previous patient's ID and name in
                // the request.
                if (value != null)
                {
                    mailArgument.PatientId = value.ID;
                    mailArgument.PatientName = value.FirstName;
                }
            }
        }


        private PatientTravelRequest mailArgument;
        public PatientTravelRequest MailArgument
        {
            get => mailArgument;
            set => SetProperty(ref mailArgument, value);
        }

        /// <summary>
        /// A new command is built on every read of this property.
        /// </summary>
        public IAsyncCommand PostRequestCommand => new AsyncCommand(PostExternalOrderRequest);

        private async Task PostExternalOrderRequest()
        {
            UserDialogs.Instance.ShowLoading();
            string message = string.Empty;
            // Without a connection nothing is validated or sent, and only the error popup is
            // shown.
            if (IsConnected)
            {
                try
                {
                    // PatientId stays 0 until a family member is selected. The passport,
                    // reference, flight and country texts must each be non-blank; otherwise the
                    // "required" popup is shown.
                    if (MailArgument.PatientId != 0 && !string.IsNullOrWhiteSpace(MailArgument.PassportNumber) && !string.IsNullOrWhiteSpace(MailArgument.ReferenceNumber) &&
                        !string.IsNullOrWhiteSpace(MailArgument.FlightNumber) && !string.IsNullOrWhiteSpace(MailArgument.CountryName))
                    {
                        // The vaccination fields are overwritten with fixed values on every post,
                        // whatever the form held.
                        MailArgument.VaccinationStatus = "Vaccinated";
                        MailArgument.VaccinationType = "Pfizer";

                        MailArgument.ModifiedDate = DateTime.Now;
                        // Both the created-by and modified-by fields take the chosen patient's
                        // first name, and both dates are the current local time.
                        MailArgument.ModifiedBy = MailArgument.PatientName;
                        MailArgument.CreatedBy = MailArgument.PatientName;
                        MailArgument.CreatedDate = DateTime.Now;
                        mailArgument.Status = true;

                        // A null result counts as failure. A non-null one supplies the
                        // registration Id shown in the success message.
                        var patient = await _webService.RequestForTravel(MailArgument);

                        if (patient != null)
                        {
                            UserDialogs.Instance.HideLoading();
                            // The mobile shown is that of the member the request was posted for.
                            message = $"Dear {mailArgument.PatientName}, Thank you for registering with Bralefen Lab.Your registration number is {patient.Id} and Mobile No {Root.Instance.Currentuser?.Patients?.FirstOrDefault(t => t.ID == mailArgument.PatientId)?.Mobile}.Please show this number when you will visit Bralefen Lab.";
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
                        // On this path the loading dialog stays up until the finally block runs,
                        // after the popup has been pushed.
                        message = "please fill all required fields";
                        await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Required) { BindingContext = this });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the service call or the popup lands here and shows the
                    // same generic error as a null result.
                    UserDialogs.Instance.HideLoading();
                    message = "Something went wrong please try again later.";
                    await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
                }
                finally 
                { 
                    UserDialogs.Instance.HideLoading(); 
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                message = "Please make sure you are connected to Internet.";
                await PopupNavigation.Instance.PushAsync(new PromptMessage(message, PropmptType.Error) { BindingContext = this });
            }
        }
    }
}
