/*
 * Request and response shapes for attaching a titled, typed file to a hazard within an assessment;
 * the request serializes itself to JSON through its base class.
 */
namespace RiskAssessmentApp.Models
{
    public class AttachmentRequestModel : BaseRequestModel
    {
        public string AssessmentReference { get; set; }
        public string HazardId { get; set; }
        public string AttachmentType { get; set; }
        public string AttachmentTitle { get; set; }
        public string AttachmentFile { get; set; }
    }

    public class AttachmentResponseModel : BaseResponseModel
    {
    }

}
