/*
 * Holds one template returned by the server: reference, title, description, overall score,
 * persons-affected options, activity names and hazards. Each hazard has the same fields as
 * HazardRequestModel except HazardID.
 */
using System.Collections.Generic;

namespace RiskAssessmentApp.Models
{
    public class SingleTemplateResponseModel:BaseResponseModel
    {
        public string TemplateReference { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int OverallScore { get; set; }
        public List<PersonsAffectedModel> PersonsAffected { get; set; }
        public List<string> Activities { get; set; }
        public List<HazardTemplateModel> Hazards { get; set; }
    }
    /// <summary>
    /// A hazard refers to its activity by ActivityId, while the template lists Activities only as
    /// strings.
    /// </summary>
    public class HazardTemplateModel
    {
        public int ActivityId { get; set; }
        public string HazardType { get; set; }
        public string Description { get; set; }
        public string CurrentControls { get; set; }
        public int CurrentSeverity { get; set; }
        public int CurrentLikelihood { get; set; }
        public List<RemedialAction> RemedialActions { get; set; }
        public int PotentialSeverity { get; set; }
        public int PotentialLikelihood { get; set; }
    }
}
