/*
 * Carries the user name and password sent for a login.
 */
namespace RiskAssessmentApp.Models
{
    public class LoginRequestModel : BaseRequestModel
    {
        public string userName { get; set; }
        public string password { get; set; }
    }
}
