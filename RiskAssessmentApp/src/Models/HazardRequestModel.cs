/*
 * Carries one hazard as sent with an assessment: its identifier, activity, type, description and
 * current controls, current and potential severity and likelihood scores, and its remedial
 * actions.
 */
using System.Collections.Generic;

namespace RiskAssessmentApp.Models
{
    public class HazardRequestModel
    {
        public string HazardID { get; set; }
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
