/*
 * Holds one risk assessment stored locally in SQLite and keyed by a Guid. It carries header
 * details, edit and incomplete flags, option switches, review and sign-off details, and private
 * assessment data, and it derives from BaseRequestModel.
 */
using SQLite;
using System;

namespace RiskAssessmentApp.Models
{
    public class RiskAssessmentModel : BaseRequestModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public bool IsEditMode { get; set; }
        public string TemplateReference { get; set; }
        public string AssessmentReferenceNumber { get; set; }
        public bool IsInComplete { get; set; }
        public string AssessorName { get; set; }
        public string InternalReference { get; set; }
        public DateTime AssessmentDate { get; set; }
        public string AssessmentLocation { get; set; }
        public string AssessmentTitle { get; set; }
        public string AssessmentDescription { get; set; }
        public string PersonAffected { get; set; }
        public bool IsPrivateassessmentChecked { get; set; }
        public bool IsOnOffAssessmentChecked { get; set; }
        public bool IsSignOffUserChecked { get; set; }
        /// <summary>
        /// Review and sign-off dates are strings here, while AssessmentDate is a DateTime.
        /// </summary>
        public string ReviewedDate { get; set; }
        public string ReviewedBy { get; set; }
        public string SignedBy { get; set; }
        public string SignedDate { get; set; }
        public string PrivateAssessmentData { get; set; }
    }
}
