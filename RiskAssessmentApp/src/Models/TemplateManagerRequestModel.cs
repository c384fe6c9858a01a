/*
 * Request for the template list; it adds no fields to BaseRequestModel.
 */
namespace RiskAssessmentApp.Models
{
    public class TemplateManagerRequestModel:BaseRequestModel 
    {
        public TemplateManagerRequestModel()
        {
        }
    }
}
