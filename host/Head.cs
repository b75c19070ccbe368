// This machine's platform head for the app: what IPatient.Android would do at launch, on the
// stand-in platform.
using System;
using System.IO;
using FormsPlatform;
using IPatient.Services.DataBase;
using IPatient.Services.DeviceLocation;
using IPatient.Services.File;
using Xamarin.Forms;

namespace IPatient.Host
{
    public static class Head
    {
        public const string DefaultBackendUrl = "http://127.0.0.1:5080/";

        public static string DataFolder { get; private set; }

        /// <summary>
        /// The settings: IPATIENT_BACKEND_URL (the lab's server) and IPATIENT_DATA (where the
        /// properties, the database and saved reports live).
        /// </summary>
        public static App Start()
        {
            var url = Environment.GetEnvironmentVariable("IPATIENT_BACKEND_URL");
            var data = Environment.GetEnvironmentVariable("IPATIENT_DATA");
            if (string.IsNullOrWhiteSpace(data))
            {
                data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IPatient");
            }
            return Start(string.IsNullOrWhiteSpace(url) ? DefaultBackendUrl : url, data);
        }

        public static App Start(string backendUrl, string dataFolder)
        {
            DataFolder = dataFolder;
            Directory.CreateDirectory(dataFolder);
            App.BackendUrl = backendUrl.EndsWith("/") ? backendUrl : backendUrl + "/";

            HeadlessPlatform.Init(Path.Combine(dataFolder, "properties.xml"));
            DependencyService.Register<IDatabaseService, DatabaseService>();
            DependencyService.Register<IDeviceLocationService, DeviceLocationService>();
            DependencyService.Register<ISave, SaveService>();
            DependencyService.Register<IFilesManager, FilesManager>();

            var app = new App();
            HeadlessPlatform.Start(app);
            // The push service hands its token over once the app runs; it stays the same for an
            // installation.
            App.RegisterPushnotificationToken(App.NotificationToken ?? "push-" + Guid.NewGuid().ToString("N")).Wait();
            return app;
        }
    }
}
