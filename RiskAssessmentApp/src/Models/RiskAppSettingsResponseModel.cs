/*
 * Describes the settings response: titles and option lists for severity and likelihood, a score
 * matrix, options for persons affected, and hazard types with their predefined measures. Flags
 * such as Lockout, UseActivity, UseTemplates and PersonsAffectedAsCheckbox arrive as strings, not
 * booleans. PersonsAffectedModel is the only type here that raises property change events; it does
 * so for its value count and its checked, numeric and switch states.
 */
using System.Collections.Generic;

namespace RiskAssessmentApp.Models
{
    public class RiskAppSettingsResponseModel:BaseResponseModel
    {
        public string Lockout { get; set; }
        public string UseActivity { get; set; }
        public string UseTemplates { get; set; }
        public string SeverityTitle { get; set; }
        public string LikelihoodTitle { get; set; }
        public List<SeverityModel> Severity { get; set; }
        public List<LikelihoodModel> Likelihood { get; set; }
        public List<MatrixModel> Matrix { get; set; }
        public List<PersonsAffectedModel> PersonsAffected { get; set; }
        public string PersonsAffectedAsCheckbox { get; set; }
        public List<HazardTypesModel> HazardTypes { get; set; }
    }
    /// <summary>
    /// One persons-affected option. Its last four properties raise PropertyChanged on every
    /// assignment, even when the value is unchanged.
    /// </summary>
    public class PersonsAffectedModel: System.ComponentModel.INotifyPropertyChanged
    {
        public string optionTitle { get; set; }
        public string optionValue { get; set; }
        /// <summary>
        /// optionCount is a string here, while optionValueCount below holds an int.
        /// </summary>
        public string optionCount { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        int _optionValueCount;
        public int optionValueCount
        {
            get { return _optionValueCount; }
            set
            {
                _optionValueCount = value;
                OnPropertyChanged("optionValueCount");
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        bool isChecked;
        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        bool isNumeric;
        public bool IsNumeric
        {
            get { return isNumeric; }
            set
            {
                isNumeric = value;
                OnPropertyChanged("IsNumeric");
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        bool isSwitch;
        public bool IsSwitch
        {
            get { return isSwitch; }
            set
            {
                isSwitch = value;
                OnPropertyChanged("IsSwitch");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the name only when none is passed. The setters above pass
        /// theirs as literals, so renaming a property means updating its string too.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// A hazard type with its predefined measures. Its optionValue is a string, unlike the int
    /// optionValue in SeverityModel and LikelihoodModel.
    /// </summary>
    public class HazardTypesModel
    {
        public string optionValue { get; set; }
        public string optionTitle { get; set; }
        public string optionDescription { get; set; }
        public List<preDefinedMeasuresModel> preDefinedMeasures { get; set; }
    }
    public class preDefinedMeasuresModel
    {
        public string measure { get; set; }
    }
    /// <summary>
    /// One cell of the risk matrix: a severity value and a likelihood value paired with a score and
    /// that score's title and description.
    /// </summary>
    public class MatrixModel
    {
        public int severityValue { get; set; }
        public int likelihoodValue { get; set; }
        public int scoreValue { get; set; }
        public string scoreTitle { get; set; }
        public string scoreDescription { get; set; }
    }
    /// <summary>
    /// Severity and likelihood options share one shape: an int value with a title and a
    /// description.
    /// </summary>
    public class SeverityModel
    {
        public int optionValue { get; set; }
        public string optionTitle { get; set; }
        public string optionDescription { get; set; }
    }
    public class LikelihoodModel
    {
        public int optionValue { get; set; }
        public string optionTitle { get; set; }
        public string optionDescription { get; set; }
    }
}
