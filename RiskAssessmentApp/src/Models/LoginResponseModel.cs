/*
 * Holds the login result, with credential validity returned as a string.
 */
namespace RiskAssessmentApp.Models
{
    public class LoginResponseModel : BaseResponseModel
    {
        public string credentialsValid { get; set; }
    }
}
