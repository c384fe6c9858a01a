/*
 * A popup page that asks for storage permission and then decodes an image stream with SkiaSharp.
 * UpdateImageAsync keeps the given stream in a public field, checks the storage permission,
 * requests it if needed and alerts on refusal. Only once permission is granted is the stream
 * decoded and re-encoded. Errors from construction and from that method are written to the console
 * rather than thrown.
 */
using SkiaSharp;
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Models;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UploadOptionsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
         /// <summary>
         /// Holds the stream from the most recent UpdateImageAsync call and is replaced on each
         /// call.
         /// </summary>
         public System.IO.Stream backupstream;
        /// <summary>
        /// Starts as Unknown and keeps the latest checked or requested storage permission result.
        /// </summary>
        PermissionStatus status = PermissionStatus.Unknown;

        public UploadOptionsPopup()
        {
            try
            {
                // A failure here is logged instead of thrown, so the popup is still constructed.
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        private async Task UpdateImageAsync(Stream stream)
        {
            try
            {

                backupstream = stream;
                // Checking first means the request dialog appears only when permission is not
                // already granted.
                status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                if (status != PermissionStatus.Granted)
                {
                    // Every path through the body either breaks or returns, so the request runs at
                    // most once per call.
                    while (true)
                    {
                        // The request result is a dictionary keyed by permission, so the Storage
                        // entry is read out. A refusal shows the alert once and the image is left
                        // undecoded.
                        status = (await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage))[Permission.Storage];
                        if (status == PermissionStatus.Granted)
                        {
                            break;
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync("Storage permission is required please give permission", "Permission Required");
                            return;
                        }
                    }
                }

                using (var image = SKImage.FromEncodedData(backupstream))
                {
                    // The null-conditional call disposes the encoded data only when Encode
                    // returned some.
                    image.Encode()?.Dispose();
                    DateTime nameDate = DateTime.Now;

                }
            }
            catch (Exception ex)
            {
                // Any failure, from the permission plugin or from decoding, ends here, so the
                // returned Task still completes normally.
                Console.WriteLine("Error -" + ex.Message);
            }
        }

        async void TapGestureRecognizer_TappedUploadImage(System.Object sender, System.EventArgs e)
        {
        }

        async void TapGestureRecognizer_TappedCaptureImage(System.Object sender, System.EventArgs e)
        {
        }
    }
}
