/*
 * Stores one template locally in SQLite, keyed by its reference. Its persons affected, activities
 * and hazards are each held as a single string.
 */
using SQLite;
using System;

namespace RiskAssessmentApp.Models
{
    public class TemplateManagerModel
    {
        [PrimaryKey]
        public string TemplateReference { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime LastUpdated { get; set; }
        public int OverallScore { get; set; }
        public string PersonsAffected { get; set; }
        public string Activities { get; set; }
        public string Hazards { get; set; }
    }
}
