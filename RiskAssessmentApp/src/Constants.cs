/*
 * Holds app-wide values as static fields: API address and endpoint paths, UI labels, image names
 * and validation patterns. Initializers run once, when the class is first used, so BaseUrl and
 * App_Version are fixed at that moment.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Plugin.DeviceInfo;
using Xamarin.Essentials;
namespace RiskAssessmentApp
{
    public static class Constants
    {
        /// <summary>
        /// Unassigned, so null until other code sets it; these three act as shared session state.
        /// </summary>
        public static string UserDeviceGuid;
        public static Location CurrentLocation;
        public static string UserName;
        /// <summary>
        /// Read only once, so changing RISKAPI_URL later has no effect. The trailing slash lets the
        /// relative endpoint names below be appended.
        /// </summary>
        public static string BaseUrl = Environment.GetEnvironmentVariable("RISKAPI_URL") ?? "https://webservice.riskservice.example/riskapi/";
        public static string PreDefinedAppGUID = "YOUR_APP_GUID";
        public static string App_Version = CrossDeviceInfo.Current.AppVersion;
        public static string DeviceID = "cafc668e5df30ddd";
        public static string AccountID = "";

        public static string CheckUserName = "checkusername";
        public static string CheckPassword = "checkpassword";
        public static string CheckAccount = "CheckAccount";
        public static string CheckMemInfo = "CheckMemInfo";
        public static string SyncAppSettings = "syncAppSettings";

        public static readonly string TemplateManagerList = "getTemplateList";
        /// <summary>
        /// For string.Format, where template id 42 gives getTemplate/42.
        /// </summary>
        public static readonly string GetTemplate = "getTemplate/{0}";
        public static readonly string SubmitAssessment = "submitCompleteAssessment";
        public static readonly string SubmitImage = "submitImage";
        public static string HazardList = "Hazard List";
        public static string HazardListSubTitle = "No hazard exist, please add at least one hazard to complete risk assessment";
        public static string AddHazardText = "+ Add Hazard";
        public static string Action = "Action";
        public static string DueDate = "Due Date";
        public static string Person = "Person";
        public static string AddActivity = "Add Activity";
        public static string BuildingIssues = "Building Issues";

        public static string BackgroundImage = "Background.png";
        public static string CloseIconRed = "redClose.PNG";
        public static string DatePickerIcon = "datePicker.PNG";
        public static string BackgroundLandscapeImage = "BackgroundLandscape.png";

        /// <summary>
        /// Needs at least one digit, so empty input fails. In .NET, \d also matches non-ASCII
        /// digits, and $ allows one trailing newline.
        /// </summary>
        public static readonly Regex NumberPattern = new Regex(@"^\d+$");
        public static string CreateAccountURL = "https://www.google.com/";
        /// <summary>
        /// This is a plain string, not a Regex. \A and \Z anchor the whole input, and the character
        /// classes list only lowercase letters.
        /// </summary>
        public static string EmailIdCheck = "\\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\\Z";
        /// <summary>
        /// MM is the month, while mm would be minutes.
        /// </summary>
        public static string DateFormat = "dd/MM/yyyy";
    }
}
