/*
 * Stores the app settings as one SQLite row. Every value is a string here, including the fields
 * that RiskAppSettingsResponseModel types as lists, such as severity, likelihood, matrix, persons
 * affected and hazard types.
 */
using SQLite;
namespace RiskAssessmentApp.Models
{
    public class RiskAppSettingsModel
    {
        /// <summary>
        /// SQLite assigns this ID on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Lockout { get; set; }
        public string UseActivity { get; set; }
        public string UseTemplates { get; set; }
        public string SeverityTitle { get; set; }
        public string LikelihoodTitle { get; set; }
        public string Severity { get; set; }
        public string Likelihood { get; set; }
        public string Matrix { get; set; }
        public string PersonsAffected { get; set; }
        public string PersonsAffectedAsCheckbox { get; set; }
        public string HazardTypes { get; set; }
    }
}
