/*
 * SQLite row keyed by AssessmentId that also carries a GeneralAssessmentId.
 */
namespace RiskAssessmentApp.Models
{
    using System;
    using SQLite;

    public class BaseAssessmentModel
    {
        [PrimaryKey]
        public Guid AssessmentId { get; set; }
        public Guid GeneralAssessmentId { get; set; }
    }
}
