namespace IPatient.Services.Settings
{
    /// <summary>
    /// The app's settings; registered as one shared instance.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        public bool UseMocks { get; set; }
    }
}
