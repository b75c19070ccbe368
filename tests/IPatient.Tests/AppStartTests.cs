/*
 * These tests drive the app in a headless Forms host against the in-process backend from
 * BackendFixture. After each tap or navigation call they check which screen is current. One test
 * launches twice from the same data folder and compares the first run with the next. One checks
 * that the main tabs load and that navigation through a popup and through the navigation service
 * selects the right tab. One builds every page the app assembly can construct and checks the view
 * models that get auto-wired. They run in the "App" collection because they share static app
 * state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IPatient.Host;
using IPatient.Models.Enums;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using IPatient.Views;
using IPatient.Views.PopUps;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace IPatient.Tests
{
    /// <summary>
    /// The start: first launch through onboarding, later launches straight to the main tabs, the
    /// tabs themselves, and every screen the app holds.
    /// </summary>
    [Collection("App")]
    public class AppStartTests : IClassFixture<BackendFixture>
    {
        /// <summary>
        /// Shared by every test in this class; only its Url is used here.
        /// </summary>
        private readonly BackendFixture _backend;

        public AppStartTests(BackendFixture backend)
        {
            _backend = backend;
        }

        [Fact]
        public void FirstLaunchWalksOnboardingAndTheNextLaunchGoesStraightToTheTabs()
        {
            // Both Head.Start calls use this one folder, so what the first run leaves there is all
            // that separates it from the second launch.
            var folder = Path.Combine(Phone.DataFolder, "first-launch");
            // Cleared first so the Os check proves this Start filled AppInfoDetail, not an earlier
            // test.
            Root.Instance.AppInfoDetail = null;

            Head.Start(_backend.Url, folder);

            Assert.Equal("Android", Root.Instance.AppInfoDetail.Os);
            Assert.IsType<OnboardingStep1View>(Screen.Current);
            Screen.Tap("Next");
            Assert.IsType<OnboardingStep2View>(Screen.Current);
            Screen.Tap("Next");
            Assert.IsType<OnboardingStep3View>(Screen.Current);
            Screen.Tap("Next");
            // The three steps are checked at once after each tap, but the done view arrives later,
            // so this one is polled.
            Assert.True(Phone.WaitFor(() => Screen.Current is OnboardingDoneView));
            Screen.Tap("Finish");
            Assert.True(Phone.WaitFor(() => Screen.Current is UpdatedHomeView));

            var appeared = new System.Collections.Generic.List<Page>();
            // Subscribed before the relaunch so every page it shows is recorded. The finally
            // unhooks the static event even when the wait fails, so later tests do not feed this
            // list.
            FormsPlatform.HeadlessPlatform.PageAppeared += appeared.Add;
            try
            {
                Head.Start(_backend.Url, folder);
                Assert.True(Phone.WaitFor(() => Screen.Current is UpdatedHomeView));
            }
            finally
            {
                FormsPlatform.HeadlessPlatform.PageAppeared -= appeared.Add;
            }
            // The relaunch must still pass through the app-info page but never show the first
            // onboarding step.
            Assert.Contains(appeared, p => p is AppInfoView);
            Assert.DoesNotContain(appeared, p => p is OnboardingStep1View);
        }

        [Fact]
        public void EachMainTabComesUpWithItsViewModelInitialised()
        {
            Phone.Launch(_backend);

            Screen.Tab("Locations");
            Assert.IsType<CallView>(Screen.Current);
            // The city text shows the Locations view model loaded its data, not only that CallView
            // was selected.
            Assert.True(Phone.WaitFor(() => Phone.Texts().Contains("Lahore")), "the Locations tab did not load its cities");
            Screen.Tab("Account");
            Assert.IsType<ProfileView>(Screen.Current);
            Assert.Contains("Login", Phone.Texts());

            // The prompt takes the Account page's view model as its BindingContext, so tapping Ok
            // acts through that view model; the test expects this to bring the Home tab (child 0)
            // forward.
            var profile = (ViewModelBase)Screen.Current.BindingContext;
            PopupNavigation.Instance.PushAsync(new PromptMessage("Done.", PropmptType.Sucess) { BindingContext = profile }).Wait();
            Screen.Tap("Ok");

            Assert.True(Phone.WaitFor(() => Screen.Current is UpdatedHomeView), "Ok did not bring Home to the front");
            // MainPage is a NavigationPage whose root is the tab page; index 0 is Home and index 1
            // is Locations (CallView).
            var tabs = (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
            Assert.Same(tabs.Children[0], tabs.CurrentPage);

            // TabIndex 1 must select the existing second tab. The tab page is fetched again
            // afterwards, so the check holds whether the service keeps or replaces MainPage.
            ViewModelLocator.Resolve<Services.Navigation.INavigationService>().NavigateToExternal<UpdatedMainViewModel>(new Models.Navigation.TabParameter { TabIndex = 1 }).Wait();
            tabs = (TabbedPage)((NavigationPage)Application.Current.MainPage).RootPage;
            Assert.Same(tabs.Children[1], tabs.CurrentPage);
            Assert.IsType<CallView>(Screen.Current);
        }

        [Fact]
        public void EveryPageAndPopupLoadsWithItsViewModel()
        {
            Phone.Launch(_backend);
            var test = new Models.Tests.Test { Name = "CBC", Code = "1" };
            // Set to an empty list so FamilyPopup is built with no members, not with whatever an
            // earlier test left.
            Root.Instance.FamilyMembers = new System.Collections.Generic.List<Models.Family>();
            var built = new System.Collections.Generic.List<Page>
            {
                new PromptMessage("message", PropmptType.Prompt),
                new FamilyPopup(new TestViewModel(ViewModelLocator.Resolve<Services.Web.IWebServices>()), test),
                new PopUpTest(new HomeServiceRequestViewModel(ViewModelLocator.Resolve<Services.Web.IWebServices>())),
                new PopUpAddreses(new HomeServiceRequestViewModel(ViewModelLocator.Resolve<Services.Web.IWebServices>())),
                new PlaceSearchPopup(new HomeServiceRequestViewModel(ViewModelLocator.Resolve<Services.Web.IWebServices>())),
                new TestReportView("about:blank", "about:blank"),
            };
            // Picks every concrete Page type in the app assembly with a public parameterless
            // constructor. Pages whose constructors take arguments are the ones built by hand
            // above.
            foreach (var type in typeof(App).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
            {
                built.Add((Page)Activator.CreateInstance(type));
            }

            // Only pages flagged for auto-wiring need a ViewModelBase binding context. Assert.All
            // passes on an empty list, so the two Contains checks make sure the filter actually
            // caught known pages.
            var autoWired = built.Where(p => ViewModelLocator.GetAutoWireViewModel(p)).ToList();
            Assert.All(autoWired, p => Assert.IsAssignableFrom<ViewModelBase>(p.BindingContext));
            Assert.Contains(autoWired, p => p.GetType().Name == "HomeServiceRequestView");
            Assert.Contains(autoWired, p => p.GetType().Name == "ConfirmCheckoutView");
            // Shows that reflection reached this layout type too, not just the views namespace.
            Assert.Contains(built, p => p is Layouts.Search);
        }
    }
}
