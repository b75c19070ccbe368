/*
 * Keeps a basket of tests picked from the shared Root.Instance.Tests catalogue, along with a
 * running count and total price. Add and remove both run on the main thread. Each changes TestList
 * only when the test's presence allows it, then calls UpdateNumbers, which recomputes both totals
 * from the whole list. InitializeAsync loads the catalogue into AllTests and zeroes the totals,
 * but it does not touch TestList. The service request command passes its string unchanged as
 * navigation data to HomeServiceRequestViewModel.
 */
using IPatient.Models.Patient;
using IPatient.Models.Tests;
using IPatient.ViewModels.Base;
using IPatient.Views.PopUps;
using MvvmHelpers;
using MvvmHelpers.Commands;
using MvvmHelpers.Interfaces;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class TestCollectionViewModel : ViewModelBase
    {
        private ObservableCollection<Test> testList = new ObservableCollection<Test>();
        private List<Test> allTests;
        private string testCount;
        private decimal testPrice;

        /// <summary>
        /// Each of these getters builds a new command object on every read. The Test argument is
        /// the command parameter supplied by the binding.
        /// </summary>
        public IAsyncCommand<Test> AddTestCommand => new AsyncCommand<Test>(async (c) => await AddTest(c));
        public IAsyncCommand<Test> RemoveTestCommand => new AsyncCommand<Test>(async (c) => await RemoveTest(c));
        public IAsyncCommand<string> ServiceRequestCommand => new AsyncCommand<string>(async (c) => await RequestService(c));

        public override async Task InitializeAsync(object navigationData)
        {
            IsBusy = true;
            AllTests = Root.Instance.Tests.ToList();
            TestCount = "0";
            TestPrice = 0;
            IsBusy = false;
        }

        public ObservableCollection<Test> TestList { get => testList; set => SetProperty(ref testList, value); }
        public List<Test> AllTests { get => allTests; set { allTests = value; OnPropertyChanged(); } }
        public string TestCount { get => testCount; set => SetProperty(ref testCount, value); }
        public decimal TestPrice { get => testPrice; set => SetProperty(ref testPrice, value); }

        public async Task RemoveTest(Test test)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Contains uses Test's equality. Removing a test that is not in the list changes
                // nothing and skips the recount.
                if (TestList.Contains(test))
                {
                    TestList.Remove(test);
                    UpdateNumbers();
                }
            });
        }

        public async Task AddTest(Test test)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A duplicate is refused with an alert rather than added again, so this path puts
                // a test into TestList only once.
                if (!TestList.Contains(test))
                {
                    TestList.Add(test);
                    UpdateNumbers();
                }
                else
                {
                await Application.Current.MainPage.DisplayAlert("Alert", "Test already added.", "OK");
                }
            });
        }

        private async Task RequestService(string requestType)
        {
            await NavigationService.NavigateToAsync<HomeServiceRequestViewModel>(requestType);
        }

        private void UpdateNumbers()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Example: tests rated 150 and 250 give TestCount "2" and TestPrice 400. An empty
                // list gives "0" and 0.
                TestCount = TestList.Count.ToString();
                TestPrice = TestList.Sum(t => t.Rate);
            });
        }

    }
}
