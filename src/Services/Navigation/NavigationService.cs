/*
 * Navigates by view model: a view model type is turned into a page type by name, the page is
 * created by reflection and shown, and then its BindingContext is initialized with the passed
 * parameter. Pages are pushed onto a CustomNavigationView when that is the app's main page;
 * otherwise they become the root of a new one. InitializeAsync picks the first screen from a
 * stored onboarding flag. The back-stack helpers index into the same navigation stack.
 */
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using IPatient.Views;
using System;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace IPatient.Services.Navigation
{
    //For Screen Navigation
    public class NavigationService : INavigationService
    {
        readonly ISettingsService _settingsService;
        readonly IWebServices _webService;
        public Models.AppInfo.AppInformationDetail AppInfoDetail { get; set; }
        /// <summary>
        /// Returns the binding context of the page just below the top of the stack (index Count -
        /// 2). With only one page on the stack the index is -1, and the access throws.
        /// </summary>
        public ViewModelBase PreviousPageViewModel
        {
            get
            {
                var mainPage = Application.Current.MainPage as CustomNavigationView;

                var viewModel = mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2].BindingContext;

                return viewModel as ViewModelBase;
            }
        }

        public NavigationService(ISettingsService settingsService, IWebServices webServices)
        {
            _settingsService = settingsService;
            _webService = webServices;
        }

        /// <summary>
        /// Reads the persisted onboardingcompleted flag: true opens AppInfoViewModel, false opens
        /// the first onboarding step. When the flag is missing, it is stored as false first, so
        /// later launches take the false branch until something sets it to true.
        /// </summary>
        public Task InitializeAsync()
        {
            if (Application.Current.Properties.ContainsKey("onboardingcompleted"))
            {
                if ((bool)Application.Current.Properties["onboardingcompleted"] == true)
                    return NavigateToAsync<AppInfoViewModel>();
                else
                    return NavigateToAsync<OnboardingStep1ViewModel>();
            }
            else
            {
                Application.Current.Properties.Add("onboardingcompleted", false);
                Application.Current.SavePropertiesAsync();
                return NavigateToAsync<OnboardingStep1ViewModel>();
            }
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return InternalNavigateToAsync(typeof(TViewModel), parameter);
        }

        public Task RemoveLastFromBackStackAsync()
        {
            var mainPage = Application.Current.MainPage as CustomNavigationView;

            if (mainPage != null)
            {
                // Removes the page under the current one, so going back skips it.
                mainPage.Navigation.RemovePage(mainPage.Navigation.NavigationStack[mainPage.Navigation.NavigationStack.Count - 2]);
            }

            return Task.FromResult(true);
        }

        public Task RemoveBackStackAsync()
        {
            var mainPage = Application.Current.MainPage as CustomNavigationView;

            if (mainPage != null)
            {

                // Walks from the page below the top down to index 0, removing each one, so only
                // the current page remains. Going downward keeps the indices of the remaining
                // lower pages valid.
                for (var i = mainPage.Navigation.NavigationStack.Count - 2; i >= 0; i--)
                {
                    var page = mainPage.Navigation.NavigationStack[i];
                    mainPage.Navigation.RemovePage(page);
                }
            }

            return Task.FromResult(true);
        }

        #region Private Methods

        private async Task InternalNavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = CreatePage(viewModelType, parameter);

            var mainPage = Application.Current.MainPage as CustomNavigationView;
            if (mainPage != null)
            {
                await mainPage.PushAsync(page);
            }
            else
            {
                Application.Current.MainPage = new CustomNavigationView(page);
            }

            // Runs after the page is shown. The BindingContext must be a ViewModelBase; otherwise
            // the cast gives null and the call throws.
            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }

        private Type GetPageTypeForViewModel(Type viewModelType)
        {
            // Replace removes every occurrence of "Model", so a type X.ViewModels.FooViewModel
            // becomes X.Views.FooView. That name is then looked up in the view model's assembly,
            // and a missing type gives null, which CreatePage turns into an exception.
            var viewName = viewModelType.FullName.Replace("Model", string.Empty);
            var viewModelAssemblyName = viewModelType.GetTypeInfo().Assembly.FullName;
            var viewAssemblyName = string.Format(CultureInfo.InvariantCulture, "{0}, {1}", viewName, viewModelAssemblyName);
            var viewType = Type.GetType(viewAssemblyName);
            return viewType;
        }

        private Page CreatePage(Type viewModelType, object parameter)
        {
            Type pageType = GetPageTypeForViewModel(viewModelType);
            if (pageType == null)
            {
                throw new Exception($"Cannot locate page type for {viewModelType}");
            }

            Page page = Activator.CreateInstance(pageType) as Page;
            return page;
        }

        #endregion private methods

        /// <summary>
        /// Replaces the whole navigation root instead of pushing; the parameter is passed on to
        /// the new page's InitializeAsync.
        /// </summary>
        public Task NavigateToExternal<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return ExternalNavigateToAsync(typeof(TViewModel), parameter);
        }

        private async Task ExternalNavigateToAsync(Type viewModelType, object parameter)
        {
            Page page = CreatePage(viewModelType, parameter);

            // Unlike InternalNavigateToAsync, this always replaces the main page and discards the
            // whole previous stack.
            Application.Current.MainPage = new CustomNavigationView(page);

            await (page.BindingContext as ViewModelBase).InitializeAsync(parameter);
        }
    }


}
