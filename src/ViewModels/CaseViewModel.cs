/*
 * Lists a patient's cases and opens a case's report or invoice in TestReportView. InitializeAsync
 * takes the Patient passed as navigation data, keeps only cases that have at least one detail, and
 * sorts them newest first by RegistrationDate. ViewReport finds the case behind the tapped detail
 * and pushes the report page onto the Navigation set from outside, or shows a prompt when nothing
 * can be opened. On iOS the page also gets a shortened link from CreateTinyURL.
 */
using IPatient.Models.Enums;
using IPatient.Models.Report;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

using Acr.UserDialogs;

using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;

namespace IPatient.ViewModels
{
    public class CaseViewModel : ViewModelBase
    {
        #region Command

        /// <summary>
        /// A new command object is built on each read of the property, and its parameter must be a
        /// CaseDetail.
        /// </summary>
        public ICommand ViewReportCommand => new Xamarin.Forms.Command<CaseDetail>(async (a) => await ViewReport(a));
        #endregion

        #region Async Methods
        public override async Task InitializeAsync(object navigationData)
        {
            base.IsBusy = true;
            if (navigationData is Patient)
            {
                this.Patient = navigationData as Patient;
                // Drops cases whose CaseDetails list is null or empty. The result is written
                // through the field, so the next line raises the change itself.
                patient.Cases = Patient.Cases?.Where(p =>p.CaseDetails?.Any()== true).OrderByDescending(t => t.RegistrationDate).ToList() ; 

                this.OnPropertyChanged(nameof(Patient));

            }
            base.IsBusy = false;
        }

        #endregion

        Xamarin.Forms.INavigation navigation;
        /// <summary>
        /// The page has to set this before ViewReport can push anything; while it is null, no
        /// report page is pushed.
        /// </summary>
        public Xamarin.Forms.INavigation Navigation
        {
            get { return navigation; }
            set
            {
                navigation = value;
              
            }
        }


        Patient patient;

        public Patient Patient
        {
            get
            {
                return patient;
            }
            set
            {
                patient = value;
                this.OnPropertyChanged(nameof(Patient));
            }
        }


        /// <summary>
        /// A null detail, or one with an empty URL, does nothing beyond showing and hiding the
        /// loading dialog. For a test, the page opens the case's URL rather than the detail's; for
        /// an invoice, it opens the detail's own URL.
        /// </summary>
        private async Task ViewReport(CaseDetail caseDetail)
        {
            try
            {
               
                UserDialogs.Instance.ShowLoading();
                await Task.Delay(200);
              
                if (caseDetail != null && !string.IsNullOrEmpty(caseDetail.URL))
                {
                    // Matches the case by CaseID; a null CaseID is compared as 0.
                    var caseInfo = patient.Cases.FirstOrDefault(t => t.ID == (caseDetail?.CaseID ?? 0));
                    // Only a TestName of exactly "Invoice" takes the invoice branch.
                    if (caseDetail.TestName != "Invoice")
                    {
                        
                        if (caseInfo != null && !string.IsNullOrWhiteSpace(caseInfo.URL))
                        {
                            // No second TestReportView is pushed when one is already on top of the
                            // stack.
                            if (navigation != null && navigation.NavigationStack.LastOrDefault().GetType() != typeof(TestReportView))
                            {
                                // Only iOS gets a shortened link; other platforms pass an empty
                                // string.
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    await navigation.PushAsync(new TestReportView(caseInfo.URL, await CreateTinyURL(caseInfo.URL)));
                                }
                                else
                                {
                                    await navigation.PushAsync(new TestReportView(caseInfo.URL,""));
                                }
                               
                            }
                        }
                        else
                        {
                            // The case's URLStatus, when present, replaces this default message.
                            string PopMessage = "Reports are not ready yet Or Dues are not cleard.";
                            if (caseInfo != null && !string.IsNullOrEmpty(caseInfo.URLStatus))
                            {
                                PopMessage = caseInfo.URLStatus;
                            }
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(PopMessage, PropmptType.Prompt) { BindingContext = this });
                        }
                    }
                    else
                    {
                        if (caseInfo!=null)
                        {
                            if (navigation != null && navigation.NavigationStack.LastOrDefault().GetType() != typeof(TestReportView))
                            {
                                if (Device.RuntimePlatform == "iOS")
                                {
                                    await navigation.PushAsync(new TestReportView(caseDetail.URL, await CreateTinyURL(caseDetail.URL)));
                                }
                                else
                                {
                                    await navigation.PushAsync(new TestReportView(caseDetail.URL, ""));
                                }
                            }

                            
                        }
                        else
                        {
                            string PopMessage = "Invoice not available.";
                            await PopupNavigation.Instance.PushAsync(new PromptMessage(PopMessage, PropmptType.Prompt) { BindingContext = this });
                        }
                       
                    }
                }

                
            }
            catch (Exception ex)
            {
                Application.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
            finally
            {
               
                UserDialogs.Instance.HideLoading();

            }
        }

        public async Task<string> CreateTinyURL(string url)
        {
            try
            {
                if (url.Length<=30)
                {
                    return url;
                }
                if (!(url.ToLower().StartsWith("http") || url.ToLower().StartsWith("ftp")))
                    url = "http://" + url;

                string TinyUrl;

                // An awaited request to the TinyURL create API; whatever it returns becomes the
                // short link.
                using (StreamReader reader = new StreamReader(
                  (await WebRequest.Create("https://tinyurl.com/api-create.php?url=" + Uri.EscapeDataString(url))
                  .GetResponseAsync()).GetResponseStream()))
                { TinyUrl = await reader.ReadToEndAsync(); }

                return TinyUrl;
            }
            catch (Exception ex)
            {
                return url;
            }
        }
    }
}
