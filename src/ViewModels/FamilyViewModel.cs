/*
 * Shows one Test passed in by navigation and lets a toggle put it in the shared cart. Cart
 * handling comes from the base class through AddToCartCommand and Root.Instance.Cart. After each
 * toggle, the view is told to re-read the cart-derived properties.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using IPatient.Models;
using IPatient.Models.Tests;
using IPatient.ViewModels.Base;
using Xamarin.Forms;

namespace IPatient.ViewModels
{
    public class FamilyViewModel : ViewModelBase
    {
        private Test selectedTest;

        /// <summary>
        /// Each read of this property builds a new Command, and the bound bool is passed to
        /// AddItem.
        /// </summary>
        public ICommand ToggleCommand =>
           new Command<bool>(async a =>
           {
               await AddItem(a);
           });

        public override async Task InitializeAsync(object navigationData)
        {
            try
            {
                IsBusy = true;

                UserDialogs.Instance.ShowLoading();

                // Any other navigation data leaves SelectedTest as it was, and exceptions are
                // swallowed; finally still hides the loader.
                if (navigationData is Test)
                    SelectedTest = navigationData as Test;
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                IsBusy = false;
            }
        }

        public async Task AddItem(bool toggled)
        {
            // Only a true toggle adds the test, using the field as it is, even if it is null;
            // false adds nothing.
            await Task.Run(() =>
            {
                if (toggled)
                    AddToCartCommand.Execute(selectedTest);
            });

            // The notifications are raised even when nothing was added, and on the UI thread
            // because Task.Run left it.
            Device.BeginInvokeOnMainThread(() =>
            {
                OnPropertyChanged(nameof(IsViewCartVisible));
                OnPropertyChanged(nameof(ViewCartText));
                OnPropertyChanged(nameof(Cart));
            });
        }
        public Test SelectedTest
        {
            get
            {
                return selectedTest;
            }
            set
            {
                selectedTest = value;
                OnPropertyChanged(nameof(SelectedTest));
            }
        }

        public bool IsViewCartVisible
        {
            get
            {
                if (Root.Instance.Cart != null
                    && Root.Instance.Cart.Any())
                    return true;
                return false;
            }
        }
        public string ViewCartText
        {
            get
            {
                // A cart with 3 items gives "View Cart (3)"; a null or empty cart gives an empty
                // string.
                if (Root.Instance.Cart != null
                    && Root.Instance.Cart.Any())
                    return $"View Cart ({Root.Instance.Cart.Count})";
                return string.Empty;
            }
        }
    }
}
