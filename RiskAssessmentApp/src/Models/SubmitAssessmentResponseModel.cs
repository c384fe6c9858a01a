/*
 * Holds the reference returned for a newly submitted assessment.
 */
namespace RiskAssessmentApp.Models
{
    public class SubmitAssessmentResponseModel : BaseResponseModel
    {
        public string newAssessmentRef { get; set; }
    }
}
