// The platform services that the shared code asks DependencyService for, as this machine's head
// implements them: files live under the head's data folder, the GPS follows IPATIENT_GPS.
using System;
using System.IO;
using System.Threading.Tasks;
using IPatient.Services.DataBase;
using IPatient.Services.DeviceLocation;
using IPatient.Services.File;

namespace IPatient.Host
{
    public class DatabaseService : IDatabaseService
    {
        public string GetDatabasePath()
        {
            return Path.Combine(Head.DataFolder, "IPatient.db3");
        }
    }

    public class DeviceLocationService : IDeviceLocationService
    {
        /// <summary>
        /// The location service is on when the device has a GPS setting that is not "off".
        /// </summary>
        public bool isGpsAvailable()
        {
            var gps = Environment.GetEnvironmentVariable("IPATIENT_GPS");
            return !string.IsNullOrWhiteSpace(gps) && !string.Equals(gps.Trim(), "off", StringComparison.OrdinalIgnoreCase);
        }
    }

    public class SaveService : ISave
    {
        public async Task<string> SaveFileToDisk(Stream stream, string fileName)
        {
            var path = ReportPath(fileName);
            using (var file = System.IO.File.Create(path))
            {
                stream.Position = 0;
                await stream.CopyToAsync(file);
            }
            return path;
        }

        /// <summary>
        /// Saves the report under a new name; a shared file is handed on by the caller.
        /// </summary>
        public string Save(MemoryStream stream, bool shareFile)
        {
            var path = ReportPath($"Report{DateTime.Now:yyyyMMddHHmmssfff}.pdf");
            System.IO.File.WriteAllBytes(path, stream.ToArray());
            return path;
        }

        internal static string ReportPath(string fileName)
        {
            var folder = Path.Combine(Head.DataFolder, "Reports");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, Path.GetFileName(fileName.Replace(':', '-')));
        }
    }

    public class FilesManager : IFilesManager
    {
        public void SaveFile(string fileName, byte[] data)
        {
            System.IO.File.WriteAllBytes(SaveService.ReportPath(fileName), data);
        }
    }
}
