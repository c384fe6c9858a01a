using SkiaSharp;
using RiskAssessmentApp.Models;
using RiskAssessmentApp.Services;
using RiskAssessmentApp.Helpers;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Microsoft.AppCenter.Crashes;
using RiskAssessmentApp.Views;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;
using PermissionException = Plugin.Permissions.Abstractions.PermissionException;
using PermissionRequestResult = Plugin.Permissions.Abstractions.PermissionRequestResult;
using Acr.UserDialogs;

namespace RiskAssessmentApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AssessmentSummary : ContentPage
    {
    }
}
