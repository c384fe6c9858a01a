// Stand-in for the Xam.Plugin.Media package: the device's camera and gallery. Both hand back the
// image file the device user names in RISKAPP_MEDIA_FILE (read at each call); no file named, or
// the file missing, means the user cancelled. The image is handed back as it is: the compression
// quality asked for is not applied. No video is ever named, so a video pick is always cancelled.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public class MediaImplementation
    {
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;
        public bool IsPickVideoSupported => true;

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Copies the named image to Pictures/IMG_[time] under the app data folder, as a camera saves it.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = ChosenFile();
            if (source == null)
                return Task.FromResult<MediaFile>(null);

            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var folder = Path.Combine(appData, "Pictures");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + Path.GetExtension(source));
            File.Copy(source, path, true);
            return Task.FromResult(new MediaFile(path));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options)
        {
            var source = ChosenFile();
            return Task.FromResult(source == null ? null : new MediaFile(source));
        }

        public Task<MediaFile> PickVideoAsync()
        {
            return Task.FromResult<MediaFile>(null);
        }

        static string ChosenFile()
        {
            var path = Environment.GetEnvironmentVariable("RISKAPP_MEDIA_FILE");
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
        }
    }
}
