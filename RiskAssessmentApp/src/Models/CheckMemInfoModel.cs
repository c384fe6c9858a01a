/*
 * Models for a memInfo check. The request serializes memInfo to JSON, and the response returns
 * credentialsValid as a string.
 */
namespace RiskAssessmentApp.Models
{
    class CheckMemInfoModel
    {
        public string memInfo { get; set; }
    }

    public class CheckMemInfoRequestModel : BaseRequestModel
    {
        public string memInfo { get; set; }
    }

    public class CheckMemInfoResponseModel : BaseResponseModel
    {
        public string credentialsValid { get; set; }
    }
}
