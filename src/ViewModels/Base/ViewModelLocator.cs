/*
 * Static service locator around one TinyIoC container. The static constructor registers view
 * models as concrete types and services against their interfaces, and Resolve hands them out, for
 * example to ViewModelBase's constructor. The AutoWireViewModel attached property lets a page find
 * its view model by naming convention, resolve it from the same container and set it as the page's
 * BindingContext.
 */
using IPatient.Models.Navigation;
using IPatient.Services.BO;
using IPatient.Services.Dependency;
using IPatient.Services.Dialog;
using IPatient.Services.Navigation;
using IPatient.Services.Settings;
using IPatient.Services.Web;
using IPatient.Services.WhatsApp;
using System;
using System.Globalization;
using System.Reflection;
using TinyIoC;
using Xamarin.Forms;

namespace IPatient.ViewModels.Base
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// The single shared container; the static constructor fills it before any member of this
        /// class is first used.
        /// </summary>
        public static TinyIoCContainer tinyIOCContaine;
        /// <summary>
        /// Attached bool property, false by default; its change callback performs the view-model
        /// wiring.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool),
                typeof(ViewModelLocator), default(bool), propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }
        public static bool UseMockService { get; set; }
        static ViewModelLocator()
        {
            tinyIOCContaine = new TinyIoCContainer();
            tinyIOCContaine.Register<HomeViewModel>();
            tinyIOCContaine.Register<ProfileViewModel>();
            tinyIOCContaine.Register<ServicesViewModel>();
            tinyIOCContaine.Register<MainViewModel>();
            tinyIOCContaine.Register<CallViewModel>();
            tinyIOCContaine.Register<MainViewModel>();
            tinyIOCContaine.Register<TestViewModel>();
            tinyIOCContaine.Register<TestDetailViewModel>();
            tinyIOCContaine.Register<CartViewModel>();
            tinyIOCContaine.Register<HomeServiceRequestViewModel>();
            tinyIOCContaine.Register<PlacesSearchViewModel>();
            tinyIOCContaine.Register<AppInfoViewModel>();
            tinyIOCContaine.Register<HealthFamilySelectionViewModel>();
            tinyIOCContaine.Register<HealthViewModel>();
            tinyIOCContaine.Register<HealthDetailViewModel>();
            tinyIOCContaine.Register<INavigationService, NavigationService>();
            tinyIOCContaine.Register<IDialogService, DialogService>();
            tinyIOCContaine.Register<IDependencyService, Services.Dependency.DependencyService>();
            tinyIOCContaine.Register<ISettingsService, SettingsService>();
            tinyIOCContaine.Register<IRequestProvider, RequestProvider>();
            tinyIOCContaine.Register<IWebServices, WebServices>();
            tinyIOCContaine.Register<IWhatsAppChat, Chat>();
            tinyIOCContaine.Register<ITestService, TestService>();
            tinyIOCContaine.Register<IUserService, UserService>();
            tinyIOCContaine.Register<IRequestService, RequestService>();
            tinyIOCContaine.Register<ILocationService, LocationService>();
        }



        /// <summary>
        /// Only records the flag in UseMockService; the registrations above are not altered here.
        /// </summary>
        public static void UpdateDependencies(bool useMockServices)
        {
            if (useMockServices)
            {
                UseMockService = true;
              }
            else
            {
                UseMockService = false;
            }
        }
        /// <summary>
        /// Registers with AsSingleton, so every Resolve of TInterface returns the same instance.
        /// </summary>
        public static void RegisterSingleton<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            tinyIOCContaine.Register<TInterface, T>().AsSingleton();
        }

        public static T Resolve<T>() where T : class
        {
            return tinyIOCContaine.Resolve<T>();
        }

        /// <summary>
        /// Runs on any value change of the attached property, including a change to false, and
        /// ignores bindables that are not Elements. The view's full type name has ".Views." swapped
        /// for ".ViewModels." and "Model" appended, then it is qualified with the view's assembly.
        /// For example, X.Views.LoginView becomes X.ViewModels.LoginViewModel. If no such type
        /// exists, the view keeps its current BindingContext.
        /// </summary>
        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null)
            {
                return;
            }

            var viewType = view.GetType();
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

            var viewModelType = Type.GetType(viewModelName);
            if (viewModelType == null)
            {
                return;
            }
            // The view model is resolved from the container, so its own dependencies are injected
            // the same way as in Resolve.
            var viewModel = tinyIOCContaine.Resolve(viewModelType);
            view.BindingContext = viewModel;
        }
    }
}
