namespace IPatient.Services.File
{
    /// <summary>
    /// Writes a file to the device's storage; each platform implements it and registers it with
    /// DependencyService.
    /// </summary>
    public interface IFilesManager
    {
        void SaveFile(string fileName, byte[] data);
    }
}
