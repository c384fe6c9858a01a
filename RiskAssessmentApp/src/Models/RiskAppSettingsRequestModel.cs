/*
 * Request sent to fetch the app settings; it adds no fields to BaseRequestModel.
 */
namespace RiskAssessmentApp.Models
{
    public class RiskAppSettingsRequestModel: BaseRequestModel 
    {
        public RiskAppSettingsRequestModel()
        {
        }
    }
}
