/*
 * Returns an instance for the reference type T asked for.
 */
namespace IPatient.Services.Dependency
{
    public interface IDependencyService
    {
        T Get<T>() where T : class;
    }
}
