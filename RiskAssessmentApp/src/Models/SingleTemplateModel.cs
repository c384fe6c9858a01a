/*
 * Declares an empty class with only a default constructor.
 */
namespace RiskAssessmentApp.Models
{
    public class SingleTemplateModel
    {
        public SingleTemplateModel()
        {
        }
    }
}
