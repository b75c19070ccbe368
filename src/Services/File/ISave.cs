using System.IO;
using System.Threading.Tasks;

namespace IPatient.Services.File
{
    /// <summary>
    /// Saves a report to the device and returns its path; each platform implements it and
    /// registers it with DependencyService.
    /// </summary>
    public interface ISave
    {
        Task<string> SaveFileToDisk(Stream stream, string fileName);
        string Save(MemoryStream stream, bool shareFile);
    }
}
