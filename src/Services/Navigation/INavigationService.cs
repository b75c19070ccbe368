/*
 * Moves between pages named by their ViewModelBase-derived view model type, with optional
 * navigation data; it can also be initialized, open an external navigation, and drop the last
 * back-stack entry.
 */
using IPatient.ViewModels.Base;
using System.Threading.Tasks;

namespace IPatient.Services.Navigation
{
    public interface INavigationService
    {
        Task InitializeAsync();
        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;
        Task NavigateToAsync<TViewModel>(object navigationData) where TViewModel : ViewModelBase;
        Task NavigateToExternal<TViewModel>(object parameter = null) where TViewModel : ViewModelBase;
        Task RemoveLastFromBackStackAsync();
    }
}
