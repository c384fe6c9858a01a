/*
 * Holds the result of a user name check: account, security question, SSO and device details, a
 * failure reason, and the user's name and email address.
 */
namespace RiskAssessmentApp.Models
{
    public class CheckUserNameResponseModel : BaseResponseModel
    {
        public string accountId { get; set; }
        public string memInfoQuestion { get; set; }
        public string ssoUser { get; set; }
        public string userDeviceGuid { get; set; }
        public string failReason { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string emailAddress { get; set; }
        public string userName { get; set; }
    }
}
