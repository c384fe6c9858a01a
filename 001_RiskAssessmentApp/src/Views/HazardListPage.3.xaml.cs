/* IMPORTS *******************************************************************/
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RiskAssessmentApp;
using Xamarin.Essentials;
using RiskAssessmentApp.ViewModels;
using System.Threading.Tasks;
using System.IO;

using Acr.UserDialogs;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.DeviceInfo;
using System.Net.Http;
/* CODE **********************************************************************/
namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HazardListPage : ContentPage
    {
        public HazardListPage()
        {
            InitializeComponent();
        }

        public void CancelButton(Page page)
        {
            page.Navigation.PopAsync();
        }

        async void OnTakePhoto(object sender, EventArgs e)
        {
            /*get current latitude and long co!rdinates location*/
            bool check_permission = await permission_check();
            Xamarin.Essentials.Location location = null;
            if (!check_permission)
            {

                await DisplayAlert("Permission",
                                       "Please give permission to location.",
                                       "OK");
                return;
            }
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                location = await Geolocation.GetLocationAsync(request);

                /*Get photo/or take photo first*/

                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayAlert("No Camera",
                        "No camera available.",
                        "OK");
                    return;
                }
                var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()
                {
                    Directory = "Sample",
                    Name = "test.jpg"
                });

                if (file == null)
                {
                    return;
                }
                else
                    bgImage.Source = ImageSource.FromStream(() =>
                    {
                        var stream = file.GetStream();
                        if (stream != null)
                        {
                            string phoneId = CrossDeviceInfo.Current.Id;
                            string userName;
                            var mesa_api = new MesaApi.RestfulApiClient(MesaApi.RestfulApiClient.defaultBaseAddress, phoneId);
                            String worksiteID = "";
                            String SeverityID = "", SeverityDescription = "";
                            String dob = "", nric = "", tagID = "", remarks = "";
                            String area = "", project = "", trade = "", activity = "";
                            Double hazLat = 0;
                            Double hazLong = 0;
                            userName = mesa_api.getName(phoneId);
                            var AreaList = mesa_api.getAvailableWorksites(userName ?? "");
                            if (AreaList == null)
                                    hazLat = location.Latitude;
                            if (AreaList != null)
                                    hazLong = location.Longitude;


                        }

                        return stream;
                    });
            }
            catch (Exception ex)
            {

                await App.Current.MainPage.DisplayAlert(" Geolocation",
                                 "No GPS on device",
                                 "OK");
            }
        }

        /*added permission and api to check current permission status for location coordinates*/
        public async Task<bool> permission_check()
        {
            PermissionStatus status = PermissionStatus.Unknown;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {

                status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.LocationAlways>();
                    return false;
                }
            }
            else status = PermissionStatus.Granted;
            return true;

        }

        async void OnCancel(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }

}
