// Stand-in for Xamarin.Essentials (its netstandard build throws on every device call): a device on this machine.
// It is an Android 13 phone. Device answers come from environment variables read at each call:
//   IPATIENT_GPS      "lat,lng" (invariant culture) is the position; unset or empty: no fix (null);
//                     "off": location services disabled (FeatureNotEnabledException).
//   IPATIENT_NETWORK  "none": no network (NetworkAccess.None); anything else or unset: Internet.
// Permissions are granted. Launcher, PhoneDialer and Share write what they would open to standard output, one line
// each, and report success.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Always Android in this stub, whatever the machine runs; Essentials reports the platform
        /// the app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static Version Version { get; } = new Version(13, 0);
    }

    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            string.Equals(Environment.GetEnvironmentVariable("IPATIENT_NETWORK")?.Trim(), "none", StringComparison.OrdinalIgnoreCase)
                ? NetworkAccess.None
                : NetworkAccess.Internet;
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Disabled,
        Granted,
        Restricted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }

        public class LocationWhenInUse : BasePermission
        {
        }

        public class StorageRead : BasePermission
        {
        }

        public class StorageWrite : BasePermission
        {
        }
    }

    public enum DistanceUnits
    {
        Kilometers
    }

    public class Location
    {
        const double EarthRadiusKm = 6371.0;

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        // Great-circle distance by the haversine formula.
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            if (locationStart == null)
            {
                throw new ArgumentNullException(nameof(locationStart));
            }
            if (locationEnd == null)
            {
                throw new ArgumentNullException(nameof(locationEnd));
            }
            var lat1 = ToRadians(locationStart.Latitude);
            var lat2 = ToRadians(locationEnd.Latitude);
            var dLat = lat2 - lat1;
            var dLng = ToRadians(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double ToRadians(double degrees) => degrees * Math.PI / 180.0;
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            // Here both this call and GetLastKnownLocationAsync read the same variable. Essentials
            // asks the device for a fresh fix in this call and returns a cached one in the other.
            return Task.FromResult(DevicePosition());
        }

        public static Task<Location> GetLastKnownLocationAsync()
        {
            return Task.FromResult(DevicePosition());
        }

        static Location DevicePosition()
        {
            var value = Environment.GetEnvironmentVariable("IPATIENT_GPS")?.Trim();
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (string.Equals(value, "off", StringComparison.OrdinalIgnoreCase))
            {
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            }
            var parts = value.Split(',');
            if (parts.Length != 2
                || !double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                throw new FormatException("IPATIENT_GPS must be \"latitude,longitude\", got \"" + value + "\".");
            }
            return new Location(latitude, longitude);
        }
    }

    public class Placemark
    {
        public string FeatureName { get; set; }

        public string SubLocality { get; set; }

        public string Locality { get; set; }

        public string CountryName { get; set; }
    }

    // This device has no geocoder or map data: the placemark can only describe the position itself, the feature
    // exactly and the locality as the surrounding 0.1 degree cell. Sub-locality and country are unknown (null).
    public static class Geocoding
    {
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var placemark = new Placemark
            {
                FeatureName = Describe(latitude, longitude, "F5"),
                Locality = "near " + Describe(latitude, longitude, "F1")
            };
            return Task.FromResult<IEnumerable<Placemark>>(new[] { placemark });
        }

        static string Describe(double latitude, double longitude, string format)
        {
            return Math.Abs(latitude).ToString(format, CultureInfo.InvariantCulture) + (latitude < 0 ? "S " : "N ")
                + Math.Abs(longitude).ToString(format, CultureInfo.InvariantCulture) + (longitude < 0 ? "W" : "E");
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException()
        {
        }

        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(new Uri(uri));
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            Console.WriteLine("Launcher: " + uri.OriginalString);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Always true in this stub, whereas Essentials returns false when no app can open the
        /// address.
        /// </summary>
        public static async Task<bool> TryOpenAsync(string uri)
        {
            await OpenAsync(uri);
            return true;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            Console.WriteLine("PhoneDialer: " + number);
        }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                throw new ArgumentNullException(nameof(fullPath));
            }
            FullPath = fullPath;
        }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            if (request?.File == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            Console.WriteLine("Share: " + request.Title + " " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }
}
