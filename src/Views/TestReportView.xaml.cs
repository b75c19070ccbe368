/*
 * Downloads a report when the page is built, keeps it in a stream shared by the whole page, and
 * shows it in the pdfview web view. On Android the stream is written to disk and opened through a
 * bundled pdf.js viewer page; on iOS the view just loads the second URL. The Save and Share
 * handlers pick a path by platform and pass the same stream to a platform file service, with a
 * loading dialog around each step. Each path first rewinds the stream if it sits at its end, so
 * readers start at byte zero.
 */
using Acr.UserDialogs;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestReportView : ContentPage
    {
        /// <summary>
        /// Holds the downloaded report for the life of the page. openReport replaces this empty
        /// initial stream, and the save and share methods read it later.
        /// </summary>
        Stream fileStream = new MemoryStream();

        public TestReportView(string url, string tinyurl)
        {
            InitializeComponent();
            // Runs the download synchronously inside the constructor, so the page is not returned
            // until the request finishes or fails. A failure shows an alert instead of throwing.
            openReport(url, tinyurl);
        }

        private void openReport(string url, string tinyurl)
        {
            try
            {
                HttpClient client = new HttpClient();
                // .Result blocks until the GET completes, and any failure from the request lands
                // in the catch below.
                HttpResponseMessage response = client.GetAsync(url).Result;

                // A 302 reply is followed by hand with a second GET to its Location. The body of a
                // success status is read as the report; any other status throws.
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    // Only one redirect hop is followed. If the Location target answers 302 again,
                    // that is not a 2xx status, so EnsureSuccessStatusCode throws.
                    HttpResponseMessage finalResponse = client.GetAsync(response.Headers.Location.AbsoluteUri).Result;
                    fileStream = finalResponse.EnsureSuccessStatusCode().Content.ReadAsStreamAsync().Result;
                }
                else
                {
                    fileStream = response.EnsureSuccessStatusCode().Content.ReadAsStreamAsync().Result;
                }

                // A stream left at its end would read as empty. Rewinding only when Position
                // equals a nonzero Length leaves a partly read stream alone.
                if (fileStream != null && fileStream.Length > 0 && fileStream.Position == fileStream.Length)
                    fileStream.Position = 0;

                if (Device.RuntimePlatform == "Android")
                {
                    string path = DependencyService.Get<IPatient.Services.File.ISave>().SaveFileToDisk(fileStream, "patientReport").Result;
                    // The saved path is URL-encoded so it fits in the viewer's file query
                    // parameter. For example, slashes become %2F and spaces become +, and the
                    // viewer receives the path whole.
                    pdfview.Source = "file:///android_asset/pdfjs/web/viewer.html?file=file:///" + WebUtility.UrlEncode(path);
                }

                if (Device.RuntimePlatform == "iOS")
                {
                    // iOS does not display the downloaded stream; the web view loads tinyurl
                    // directly.
                    pdfview.Source = tinyurl;
                }
            }
            catch (Exception ex)
            {
                // The alert goes to the app's main page and is not awaited.
                App.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
        }

        /// <summary>
        /// Copies input from its current position to its end into a new buffer and returns those
        /// bytes as an array.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                if (ms.Position == input.Length)
                {
                    ms.Position = 0;
                }
                return ms.ToArray();
            }
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Android saves through IFilesManager; every other platform uses the ISave path
                // with sharing turned off.
                if (Device.RuntimePlatform == "Android")
                    AndroidDocumentSaveInitiated(false);
                else
                    pdfViewerControl_DocumentSaveInitiated(false);
            }
            catch (Exception ex)
            {

            }
        }

        async void pdfViewerControl_DocumentSaveInitiated(bool ShareFile = false)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving");
                if (fileStream != null && fileStream.Length > 0 && fileStream.Position == fileStream.Length)
                    fileStream.Position = 0;

                // The platform service gets the stream cast to MemoryStream plus the share flag.
                // The path it returns is either shared or shown in the success message.
                string path = DependencyService.Get<IPatient.Services.File.ISave>().Save(fileStream as MemoryStream, ShareFile);
                UserDialogs.Instance.HideLoading();
                if (ShareFile)
                {
                    ShareFileRequest result = new ShareFileRequest
                    {
                        Title = Title,
                        File = new Xamarin.Essentials.ShareFile(path)
                    };
                    await Share.RequestAsync(result);
                }
                else
                    await DisplayAlert("Success", "Report Saved in " + path + ".", "Ok");
            }
            catch (Exception ex)
            {
                App.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
            finally
            {
                // Runs on the error path too, where the earlier HideLoading is skipped, so the
                // dialog is always dismissed.
                UserDialogs.Instance.HideLoading();
                ShareFile = false;
            }
        }

        async void AndroidDocumentSaveInitiated(bool ShareFile = false)
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving");
                if (fileStream != null && fileStream.Length > 0 && fileStream.Position == fileStream.Length)
                    fileStream.Position = 0;

                // The name is a fixed prefix plus the current local time, formatted month-day-year
                // with 24-hour time. No extension is added here, unlike the share path, which
                // appends .pdf.
                string fileName = "NORSARIXPatientReport" + DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss");
                UserDialogs.Instance.HideLoading();

                // ToArray copies the whole buffer whatever its Position, so the rewind above does
                // not change the bytes passed.
                DependencyService.Get<IPatient.Services.File.IFilesManager>().SaveFile(fileName, (fileStream as MemoryStream).ToArray());
            }
            catch (Exception ex)
            {
                App.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                ShareFile = false;
            }
        }

        async void Share_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                // Android writes a file and shares it directly; other platforms reuse the save
                // method with the share flag set.
                if (Device.RuntimePlatform == "Android")
                    ShareAndroidDeocument();
                else
                    pdfViewerControl_DocumentSaveInitiated(true);
            }
            catch (Exception ex)
            {
            }
        }

        async void ShareAndroidDeocument()
        {
            try
            {
                UserDialogs.Instance.ShowLoading("Saving");
                if (fileStream != null && fileStream.Length > 0 && fileStream.Position == fileStream.Length)
                    fileStream.Position = 0;

                string reportPath = DependencyService.Get<IPatient.Services.File.ISave>().SaveFileToDisk(fileStream, "NORSARIXPatientReport" + DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss") + ".pdf").Result;

                UserDialogs.Instance.HideLoading();
                // A blank path from the service skips sharing without an error.
                if (!string.IsNullOrWhiteSpace(reportPath))
                {
                    ShareFileRequest result = new ShareFileRequest
                    {
                        Title = Title,
                        File = new ShareFile(reportPath)
                    };
                    await Share.RequestAsync(result);
                }
            }
            catch (Exception ex)
            {
                App.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private async System.Threading.Tasks.Task<bool> CheckStoragePermission()
        {
            try
            {
                var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                // status is overwritten here, so the final check reflects only the write
                // permission; a denied read permission alone does not make this return false.
                status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }

                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("Alert", "App needs storage permission in order to save/share report(s). Please grant storage permission from setting.", "OK");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception during the check or request counts as not granted.
                return false;
            }
        }

        private void pdfview_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The spinner stays up while the web view loads, and pdfview_Navigated hides it once
            // navigation ends.
            UserDialogs.Instance.ShowLoading();

        }

        private void pdfview_Navigated(object sender, WebNavigatedEventArgs e)
        {
            UserDialogs.Instance.HideLoading();
        }
    }
}
