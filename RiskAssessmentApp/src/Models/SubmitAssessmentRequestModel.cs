/*
 * Carries a finished assessment for submission: header fields, an optional review and sign-off,
 * and lists of private assessment entries, persons affected, activities and hazards, plus an
 * attachment count. The small types below are the entries of those lists.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace RiskAssessmentApp.Models
{
    public class SubmitAssessmentRequestModel : BaseRequestModel
    {

        /// <summary>
        /// All four lists start out empty. Callers can add entries without a null check, and an
        /// assessment with no entries still holds empty lists rather than null.
        /// </summary>
        public SubmitAssessmentRequestModel()
        {
            this.PrivateAssessment = new List<PrivateAssessment>();
            this.PersonsAffected = new List<PersonsAffected>();
            this.Activities = new List<Activity>();
            this.Hazards = new List<HazardRequestModel>();
        }
        public string AssessmentReference { get; set; }
        public string TemplateReference { get; set; }
        public DateTime AssessmentDate { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string intRef { get; set; }
        public string Location { get; set; }
        public string Reviewer { get; set; }
        /// <summary>
        /// Review and sign-off dates are nullable, so either can be left unset; AssessmentDate
        /// cannot.
        /// </summary>
        public DateTime? ReviewDate { get; set; }
        public string SignOffBy { get; set; }
        public DateTime? SignOffDate { get; set; }
        public List<PrivateAssessment> PrivateAssessment { get; set; }
        public List<PersonsAffected> PersonsAffected { get; set; }
        public List<Activity> Activities { get; set; }
        public List<HazardRequestModel> Hazards  { get; set; }

        public int AttachmentCount { get; set; }
    }

    public class PrivateAssessment
    {
        public string Person { get; set; }
        public string Restriction { get; set; }
    }

    /// <summary>
    /// OptionCount is an int here, whereas PersonsAffectedModel keeps optionCount as a string.
    /// </summary>
    public class PersonsAffected
    {
        public string OptionValue { get; set; }
        public int OptionCount { get; set; }
    }
    public class Activity
    {
        public int ActivityId { get; set; }
        public string ActivityTitle { get; set; }
    }

    public class RemedialAction
    {
        public string ActionText { get; set; }
        public string IssuedTo { get; set; }
        public DateTime DueDate { get; set; }
    }
}
