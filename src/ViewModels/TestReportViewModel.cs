/*
 * Loads a report PDF for a Case passed in as navigation data and exposes it as a Stream for a
 * viewer to bind to. InitializeAsync hands the case to SetStreamAsync. That method downloads from
 * the case's URL through DownloadPdfStream and publishes the result through PdfDocumentStream.
 * Download errors are shown to the user as an alert. Loading dialogs cover the work and are hidden
 * in finally blocks. CaseDetail is not set anywhere in this flow.
 */
using IPatient.Models.Report;
using IPatient.ViewModels.Base;
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IPatient.Models.Patient;
using Acr.UserDialogs;
using Xamarin.Essentials;

namespace IPatient.ViewModels
{
    public class TestReportViewModel : ViewModelBase
    {
        Case caseDetail;
        Stream pdfDocumentStream;

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;
                UserDialogs.Instance.ShowLoading();
                // Navigation data of any other type skips the download and leaves
                // PdfDocumentStream unchanged.
                if (navigationData is Case)
                {
                    Case currentCase = navigationData as Case;
                    await SetStreamAsync(currentCase);
                }
            }
            catch (Exception ex)
            {
            }
            finally { IsBusy = false; UserDialogs.Instance.HideLoading(); }
        }

        public Case CaseDetail { get => caseDetail; set { caseDetail = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler PropertyChanged;
        public Stream PdfDocumentStream { get => pdfDocumentStream; set { pdfDocumentStream = value; OnPropertyChanged(); } }

        #region Download
        async Task SetStreamAsync(Case c)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                Stream stream = new MemoryStream();

                // A null, empty or blank URL skips the download, so PdfDocumentStream keeps its
                // previous value and the empty MemoryStream is not used.
                if (!string.IsNullOrEmpty(c.URL) && !string.IsNullOrWhiteSpace(c.URL))
                {
                    stream = await DownloadPdfStream(c.URL);
                    // A stream left at its end is rewound so the viewer reads from the first byte.
                    // Length and Position need a seekable stream; on one that is not seekable they
                    // throw, and the catch below shows the message.
                    if (stream != null && stream.Length > 0 && stream.Position == stream.Length)
                    {
                        stream.Position = 0;
                    }

                    // The setter raises a property change, which lets a bound viewer pick up the
                    // new document.
                    PdfDocumentStream = stream;
                }
            }
            catch (Exception ex)
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Exception", ex.Message, "ok");
            }
            finally { UserDialogs.Instance.HideLoading(); }
        }

        async Task<Stream> DownloadPdfStream(string URL)
        {
            HttpClient client = new HttpClient();
            var download = await client.GetAsync($"{URL}");

            // A 302 response is followed by hand for one hop only; a second redirect, like an
            // error status, throws instead of handing back that response's body as the PDF.
            if (download.StatusCode == System.Net.HttpStatusCode.Found)
            {
                // Location is read as an absolute URI. A missing header or a relative one throws
                // here, and SetStreamAsync reports the exception.
                var redirected = await client.GetAsync(download.Headers.Location.AbsoluteUri);
                return await redirected.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();
            }

            return await download.EnsureSuccessStatusCode().Content.ReadAsStreamAsync();
        }
        #endregion
    }
}
