/*
 * Hosts three tabs built around the named views UpdatedHomeView, CallView and ProfileView. When
 * the page appears, it listens for a "ChangeTab" message from UpdatedMainViewModel to switch tabs
 * by index, then initializes all three view models. Each later tab switch re-initializes the
 * selected tab's view model. Exceptions in both handlers are caught and ignored.
 */
using IPatient.ViewModels;
using IPatient.ViewModels.Base;
using IPatient.Views;
using System;
using Xamarin.CommunityToolkit.Core;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace IPatient.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatedMainView : Xamarin.Forms.TabbedPage
    {
        public UpdatedMainView()
        {
            InitializeComponent();
           
            
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Unsubscribing first keeps repeated appearances from stacking duplicate
                // "ChangeTab" handlers on this page.
                MessagingCenter.Unsubscribe<UpdatedMainViewModel, int>(this, "ChangeTab");
                MessagingCenter.Subscribe(this, "ChangeTab", (UpdatedMainViewModel sender, int arg) =>
                {
                    // 0 selects home, 1 call and 2 profile, while any other value leaves the tab
                    // unchanged; the tab selected is each view's parent page.
                    switch (arg)
                    {
                        case 0:
                            CurrentPage = (Page)UpdatedHomeView.Parent;
                            break;
                        case 1:
                            CurrentPage = (Page)CallView.Parent;
                            break;
                        case 2:
                            CurrentPage = (Page)ProfileView.Parent;
                            break;
                    }
                });
                // The view models initialize one after another; if one throws, including a failed
                // cast, the rest are skipped.
                await ((UpdatedHomeViewModel)UpdatedHomeView.BindingContext).InitializeAsync(null);
                await ((CallViewModel)CallView.BindingContext).InitializeAsync(null);
                await ((ProfileViewModel)ProfileView.BindingContext).InitializeAsync(null);
            }
            catch (Exception ex)
            {

            }
        }
        protected override async void OnCurrentPageChanged()
        {
            try
            {


                base.OnCurrentPageChanged();
                // Only tabs that are a CustomNavigationView are handled, and only the page on top
                // of its stack is checked, so a pushed page matches no branch.
                if (CurrentPage is CustomNavigationView)
                {
                    if ((CurrentPage as CustomNavigationView).CurrentPage is UpdatedHomeView)
                    {
                        // If the binding context isn't a ViewModelBase, `as` gives null and the
                        // call throws, which the catch below swallows.
                        await (UpdatedHomeView.BindingContext as ViewModelBase).InitializeAsync(null);
                    }
                    else if ((CurrentPage as CustomNavigationView).CurrentPage is CallView)
                    {
                        await (CallView.BindingContext as ViewModelBase).InitializeAsync(null);
                    }
                    else if ((CurrentPage as CustomNavigationView).CurrentPage is ProfileView)
                    {
                        await (ProfileView.BindingContext as ViewModelBase).InitializeAsync(null);
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
