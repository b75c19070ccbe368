/*
 * A tabbed main page with four tabs holding HomeView, ServicesView, CallView and ProfileView. When
 * the page appears, it listens for "ChangeTab" messages from MainViewModel to select a tab by
 * index, then initializes each tab's view model one after another. Whenever the selected tab
 * changes, the view model of the page shown in that tab's navigation wrapper is initialized again.
 * The floating button hands off to the main view model's command.
 */
using System;

using IPatient.Resources;
using IPatient.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace IPatient.Views
{
    public partial class MainView : Controls.CurvedBottomTabbedPage
    {
        public MainView()
        {
            InitializeComponent();
        }

        async protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Unsubscribing first stops repeated appearances from stacking duplicate handlers,
                // so each message switches tabs only once.
                MessagingCenter.Unsubscribe<MainViewModel, int>(this, "ChangeTab");
                MessagingCenter.Subscribe<MainViewModel, int>(this, "ChangeTab", (sender, arg) =>
                {
                    // Each tab page is its view's parent, so an index of 2 selects the page
                    // wrapping CallView; any index outside 0 to 3 leaves the tab unchanged.
                    switch (arg)
                    {
                        case 0:
                            CurrentPage = (Page)HomeView.Parent;
                            break;
                        case 1:
                            CurrentPage = (Page)ServicesView.Parent;
                            break;
                        case 2:
                            CurrentPage = (Page)CallView.Parent;
                            break;
                        case 3:
                            CurrentPage = (Page)ProfileView.Parent;
                            break;
                    }
                });

                // Initialization runs in tab order; an exception from one is swallowed below and
                // skips every later one.
                await (HomeView.BindingContext as HomeViewModel).InitializeAsync(null);
                await (ServicesView.BindingContext as ServicesViewModel).InitializeAsync(null);
                await (CallView.BindingContext as CallViewModel).InitializeAsync(null);
                await (ProfileView.BindingContext as ProfileViewModel).InitializeAsync(null);
            }
            catch (Exception ex) { }
        }

        async protected override void OnCurrentPageChanged()
        {
            try
            {
                base.OnCurrentPageChanged();
                // Only tabs wrapped in CustomNavigationView are refreshed, and only when their top
                // page is one of the four views.
                if (CurrentPage is CustomNavigationView navPage)
                {
                    if (navPage.CurrentPage is HomeView)
                        await (HomeView.BindingContext as ViewModels.Base.ViewModelBase).InitializeAsync(null);
                    else if (navPage.CurrentPage is CallView)
                        await (CallView.BindingContext as ViewModels.Base.ViewModelBase).InitializeAsync(null);
                    else if (navPage.CurrentPage is ServicesView)
                        await (ServicesView.BindingContext as ViewModels.Base.ViewModelBase).InitializeAsync(null);
                    else if (navPage.CurrentPage is ProfileView)
                        await (ProfileView.BindingContext as ViewModels.Base.ViewModelBase).InitializeAsync(null);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// With a binding context other than MainViewModel, the cast yields null.
        /// </summary>
        void CurvedBottomTabbedPage_FabIconClicked(object sender, System.EventArgs e)
        {
            (BindingContext as MainViewModel).FabIconCommand.Execute(null);
        }
    }
}
