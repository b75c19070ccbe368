/*
 * Exercises the Reports area: the family list, a member's cases, report and invoice files, and
 * merging records. Each test signs in, opens Reports and drives the screen, then checks the texts
 * shown, files under the data folder's Reports directory, the user stored on the phone and the
 * fixture's store. Every change to the shared store is made under a lock on it and undone in
 * finally, and the constructor clears merge requests so that Single and Empty see only the current
 * test's requests. Settled waits for a condition and for the loading indicator to go; Prompted
 * waits for a PromptMessage with a given text and dismisses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using IPatient.Host;
using IPatient.Views;
using IPatient.Views.PopUps;
using Xamarin.Forms;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// Reports: the family members with cases, their cases, report and invoice files (open, save,
    /// share), and merging a member's records.
    /// </summary>
    [Collection("App")]
    public class ReportsTests : IClassFixture<BackendFixture>
    {
        private const string Mobile = "03001234567";
        private readonly BackendFixture _backend;

        public ReportsTests(BackendFixture backend)
        {
            _backend = backend;
            // Taken here as around every other store change in this class.
            lock (backend.Store)
            {
                backend.Store.MergeRequests.Clear();
            }
        }

        static void OpenReports()
        {
            Screen.Tab("Home");
            Screen.Tap("Reports");
            // Waits until a member with cases appears, which shows the family list has loaded.
            Assert.True(Settled(() => Screen.Current is ServicesView && Phone.Texts().Contains("Ali Raza")), "Reports did not list the family");
        }

        /// <summary>
        /// Waits for the screen, and for the app's loading indicator to go, as a user waits.
        /// </summary>
        static bool Settled(Func<bool> shown)
        {
            return Phone.WaitFor(() => shown() && !Acr.UserDialogs.UserDialogs.IsLoading);
        }

        static void Prompted(string message)
        {
            Assert.True(Settled(() => Screen.Current is PromptMessage && Phone.Texts().Contains(message)), $"no prompt \"{message}\"");
            Screen.Tap("Ok");
        }

        static Models.Patient.PatientInfo Stored(long id)
        {
            // Gives null when the stored user has no Patients list; Single throws if the id is
            // missing or appears twice.
            return Phone.Stored().Patients?.Single(p => p.ID == id);
        }

        static List<string> SavedReports()
        {
            var folder = Path.Combine(Phone.DataFolder, "Reports");
            // Gives an empty list before anything has been saved.
            return Directory.Exists(folder) ? Directory.GetFiles(folder).ToList() : new List<string>();
        }

        [Fact]
        public void ReportsListsTheMembersWithCases()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();

            Assert.Contains("Sana Ali", Phone.Texts());
            // A family member without cases is not listed.
            Assert.DoesNotContain("Ahmed Ali", Phone.Texts());
        }

        [Fact]
        public void RefreshFamilyReloadsTheMembersFromTheBackend()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            // A case for patient 1003, as the CaseCount check below reads, so that this member
            // qualifies for the list after the refresh.
            var added = new Backend.Case(505, 1003, "LHR-25-000505", DateTime.Today, 0, new List<Backend.CaseTest> { new Backend.CaseTest("1015", "Final") });
            lock (_backend.Store)
            {
                _backend.Store.Cases.Add(added);
            }
            try
            {
                Screen.Tap("Referesh Family");

                Assert.True(Settled(() => Phone.Texts().Contains("Ahmed Ali")), "the refreshed family did not show");
                // The refreshed family is also written to the phone's stored user.
                Assert.Equal(1, Stored(1003).CaseCount);
            }
            finally
            {
                lock (_backend.Store)
                {
                    _backend.Store.Cases.Remove(added);
                }
            }
        }

        [Fact]
        public void AMembersCasesShowNewestFirstWithTheirTests()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();

            Screen.Tap("Ali Raza");

            Assert.True(Settled(() => Screen.Current is CaseView && Phone.Texts().Contains("LHR-24-000501")), "the cases did not show");
            var shown = new[] { "LHR-25-000502", "Complete Blood Count", "Renal Function Tests", "In Process", "LHR-24-000501", "HbA1c", "Lipid Profile" };
            // Where keeps only these texts, in screen order, so the comparison shows the newer
            // case's tests listed before the older case.
            Assert.Equal(shown, Phone.Texts().Where(shown.Contains));
        }

        [Fact]
        public void AReadyReportIsDownloadedSavedAndShownAndOneNotReadyShowsItsStatus()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            Screen.Tap("Ali Raza");
            Assert.True(Settled(() => Screen.Current is CaseView && Phone.Texts().Contains("HbA1c")));

            Screen.Tap("Complete Blood Count");
            // A test not yet final gives a prompt instead of opening a report.
            Prompted("Reports are not ready yet: 1 test(s) in process.");
            Screen.Tap("HbA1c");

            Assert.True(Settled(() => Screen.Current is TestReportView), "the report did not open");
            var url = ((UrlWebViewSource)Screen.Current.FindByName<Controls.CustomWebView>("pdfview").Source).Url;
            var prefix = "file:///android_asset/pdfjs/web/viewer.html?file=file:///";
            Assert.StartsWith(prefix, url);
            // The rest of the viewer URL is a URL-encoded file path, decoded here.
            var path = WebUtility.UrlDecode(url.Substring(prefix.Length));
            Assert.Equal(Path.Combine(Phone.DataFolder, "Reports"), Path.GetDirectoryName(path));
            // The saved file must hold the case number of the report that was opened.
            Assert.Contains("Case: LHR-24-000501", File.ReadAllText(path));

            Screen.Back();
            var tests = _backend.Store.Cases.Single(c => c.ID == 501).Tests;
            lock (_backend.Store)
            {
                // A with-expression makes a changed copy of the record, which replaces the list
                // entry under the lock.
                tests[0] = tests[0] with { Status = "In Process" };
            }
            try
            {
                Screen.Tap("HbA1c");
                Assert.True(Settled(() => Screen.Current is TestReportView && FormsPlatform.HeadlessPlatform.Alerts.LastOrDefault()?.Title == "Exception"), "the refused report was not reported");
                // When the backend refuses the report, the viewer gets no source.
                Assert.Null(Screen.Current.FindByName<Controls.CustomWebView>("pdfview").Source);
            }
            finally
            {
                lock (_backend.Store)
                {
                    tests[0] = tests[0] with { Status = "Final" };
                }
            }
        }

        [Fact]
        public void AnInvoiceIsSavedToTheDeviceAndShared()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            Screen.Tap("Ali Raza");
            Assert.True(Settled(() => Screen.Current is CaseView && Phone.Texts().Contains("Invoice")));
            Screen.Tap("Invoice");
            Assert.True(Settled(() => Screen.Current is TestReportView), "the invoice did not open");
            var before = SavedReports();

            Screen.Tap("downloadIcon.png");
            Assert.True(Phone.WaitFor(() => SavedReports().Count > before.Count), "the invoice was not saved");
            var saved = SavedReports().Except(before).Single();
            var printed = Phone.Printed("Share: Report ", () => Screen.Tap("shareIcon.png"));

            Assert.StartsWith("NORSARIXPatientReport", Path.GetFileName(saved));
            Assert.Contains("Case: LHR-25-000502", File.ReadAllText(saved));
            // "Share: Report " is 14 characters, so Substring(14) leaves the path of the shared
            // file.
            var shared = printed.First(l => l.StartsWith("Share: Report ")).Substring(14).Trim();
            Assert.EndsWith(".pdf", shared);
            // The shared file has the same bytes as the saved one.
            Assert.Equal(File.ReadAllBytes(saved), File.ReadAllBytes(shared));
        }

        [Fact]
        public void MergingTwoMembersRecordsTheRequestAndStoresTheMergeFlags()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            // Ticks the first two members and submits to the page where the member to keep is
            // chosen.
            Phone.OpenMerge(1, 2);
            Screen.Tap("Default", 2);
            Screen.Tap("Submit");
            Prompted("Merge request for Mr./Miss. Ali Raza is submitted");

            var request = _backend.Store.MergeRequests.Single();
            // The request names the member kept and the member merged into it.
            Assert.Equal(("1001", "1003"), (request["PatientId"].ToString(), request["ToMerged"].ToString()));
            Assert.True(Stored(1001).IsDefault);
            Assert.Equal(new long[] { 1003 }, Stored(1001).IsToMergePatients);
            // The merge flags are stored on the phone's user as soon as the request is made.
            Assert.True(Stored(1003).IsToMerge);
        }

        [Fact]
        public void TickingRefusesTheOtherSexAMemberInAMergeAndFewerThanTwo()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            Phone.OpenMerge();

            Screen.Toggle(1);
            Screen.Toggle(3);
            // The third member is refused when ticked, and only the first stays ticked, as the
            // next line checks.
            Prompted("you can merge same members if it has multiple occurrence.");
            Assert.Equal(new[] { "[x]", "[ ]", "[ ]" }, Phone.Texts().Where(t => t.StartsWith("[")));
            Screen.Tap("Submit");
            // A single ticked member cannot be submitted.
            Prompted("Please choose multiple members to merge");

            lock (_backend.Store)
            {
                // A merge already pending in the store, which Refresh Family brings back as flags
                // on the stored members.
                _backend.Store.MergeRequests.Add(new JsonObject { ["PatientId"] = 1001, ["ToMerged"] = "1003" });
            }
            Screen.Back();
            Screen.Tap("Referesh Family");
            Assert.True(Settled(() => Stored(1003)?.IsToMergePatients.Contains(1001) == true), "the merge in process did not come back");
            Phone.OpenMerge();
            Screen.Toggle(2);
            // Ticking a member whose merge is pending is refused and leaves nothing ticked.
            Prompted("Merge Request for this member is already in process.");
            Assert.DoesNotContain("[x]", Phone.Texts());
        }

        [Fact]
        public void TheMemberToKeepMustBeChosenAndOfflineNothingIsSent()
        {
            Phone.SignIn(_backend, Mobile);
            OpenReports();
            Phone.OpenMerge(1, 2);

            Screen.Tap("Submit");
            // Submitting without choosing a member to keep is refused.
            Prompted("Please choose one member as default");
            Screen.Tap("Default", 1);
            Environment.SetEnvironmentVariable("IPATIENT_NETWORK", "none");
            try
            {
                Screen.Tap("Submit");
                Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Please make sure you are connected to Internet.")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IPATIENT_NETWORK", null);
            }

            // Offline, no request reaches the store and no merge flag is set on the phone.
            Assert.Empty(_backend.Store.MergeRequests);
            Assert.False(Stored(1001).IsToMerge);
        }
    }
}
