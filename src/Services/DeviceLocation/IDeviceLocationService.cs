namespace IPatient.Services.DeviceLocation
{
    /// <summary>
    /// Tells whether the device's location service is switched on; each platform implements it
    /// and registers it with DependencyService.
    /// </summary>
    public interface IDeviceLocationService
    {
        bool isGpsAvailable();
    }
}
