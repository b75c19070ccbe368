// Stand-in for Plugin.Media (Xam.Plugin.Media): camera and gallery. This machine has neither, so the photo that
// "the user takes or picks" is the file named by the environment variable IPATIENT_MEDIA_FILE, read at each call;
// unset, or naming no existing file, means the user cancelled (null).
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;

        public int CustomPhotoSize { get; set; } = 100;
    }

    public class StoreCameraMediaOptions
    {
        public bool SaveToAlbum { get; set; }

        public CameraDevice DefaultCamera { get; set; }

        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int CompressionQuality { get; set; } = 100;

        public int CustomPhotoSize { get; set; } = 100;
    }

    public sealed class MediaFile : IDisposable
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();

        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken));

        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken));
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    sealed class MediaImplementation : IMedia
    {
        /// <summary>
        /// Fixed true in this stub, whereas the plugin reports whether the device actually has a
        /// usable camera.
        /// </summary>
        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default(CancellationToken))
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }
            return Task.FromResult(ChosenFile(token));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult(ChosenFile(token));
        }

        static MediaFile ChosenFile(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var path = Environment.GetEnvironmentVariable("IPATIENT_MEDIA_FILE");
            // The options play no part here, so the chosen file comes back unchanged; the plugin
            // resizes and compresses the photo according to PhotoSize and CompressionQuality.
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? new MediaFile(Path.GetFullPath(path)) : null;
        }
    }
}
