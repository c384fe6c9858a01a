/*
 * SQLite row holding an assessment's general details: assessor, reference, date, location, title,
 * description, persons affected and an incomplete flag.
 */
using System;
using SQLite;

namespace RiskAssessmentApp.Models
{
    public class GeneralAssessmentDetailsModel
    {
        /// <summary>
        /// With sqlite-net, AutoIncrement on a Guid key makes Insert assign a new Guid when Id is
        /// still empty.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public Guid Id { get; set; }

        public bool IsInComplete { get; set; }

        public string AssessorName { get; set; }
        public string InternalReference { get; set; }
        public DateTime AssessmentDate { get; set; }
        public string AssessmentLocation { get; set; }
        public string AssessmentTitle { get; set; }
        public string AssessmentDescription { get; set; }
        public string PersonsAffected { get; set; }


    }
}
