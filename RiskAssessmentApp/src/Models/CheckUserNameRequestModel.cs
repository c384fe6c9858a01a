/*
 * Carries the user name and device identifier sent when a user name is checked.
 */
namespace RiskAssessmentApp.Models
{
    public class CheckUserNameRequestModel : BaseRequestModel
    {
        public string userName { get; set; }
        public string deviceId { get; set; }
    }
}
