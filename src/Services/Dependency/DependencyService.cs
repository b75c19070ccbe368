/*
 * Wraps Xamarin.Forms DependencyService.Get behind IDependencyService, so callers resolve platform
 * implementations through an interface.
 */
using Xamarin.Forms;

namespace IPatient.Services.Dependency
{
    public class DependencyService : IDependencyService
    {
        public T Get<T>() where T : class
        {
            return Xamarin.Forms.DependencyService.Get<T>();
        }
    }
}
