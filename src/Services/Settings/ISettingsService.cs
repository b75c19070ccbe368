/*
 * Exposes one read-write flag, UseMocks, which SettingsService implements.
 */
namespace IPatient.Services.Settings
{
    public interface ISettingsService
    {
        bool UseMocks { get; set; }
    }
}
