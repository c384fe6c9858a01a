/*
 * Describes one action taken against a hazard: what is to be done, who it is assigned to, when it
 * is due, and whether its entry controls are enabled. Each setter stores its value first and only
 * then calls the base RaisePropertyChanged with an expression naming the property. That order must
 * be kept so listeners read the new value.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq.Expressions;

namespace RiskAssessmentApp.Models
{
    public class HazardActionModel : BaseModel
    {
        /// <summary>
        /// SQLite primary key, so two actions given the same Guid map to one row.
        /// </summary>
        [PrimaryKey]
        public Guid HazardActionId { get; set; }

        string hazardAction;
        public string HazardAction
        {
            get
            {
                return hazardAction;
            }
            set
            {
                hazardAction = value;
                RaisePropertyChanged(() => HazardAction);
            }
        }

        string hazardPerson;
        public string HazardPerson
        {
            get
            {
                return hazardPerson;
            }
            set
            {
                hazardPerson = value;
                RaisePropertyChanged(() => HazardPerson);
            }
        }

        DateTime hazardDueDate;
        /// <summary>
        /// HazardDueDate is kept out of both the SQLite table and JSON, so only HazardDueDateText
        /// is stored or sent. A date set here is lost on save unless the text is set as well.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public DateTime HazardDueDate
        {
            get
            {
                return hazardDueDate;
            }
            set
            {
                hazardDueDate = value;
                RaisePropertyChanged(() => HazardDueDate);
            }
        }

        string hazardDueDateText;
        public string HazardDueDateText
        {
            get
            {
                return hazardDueDateText;
            }
            set
            {
                hazardDueDateText = value;
                RaisePropertyChanged(() => HazardDueDateText);
            }
        }

        bool isActionControlEnabled;
        public bool IsActionControlEnabled
        {
            get
            {
                return isActionControlEnabled;
            }
            set
            {
                isActionControlEnabled = value;
                RaisePropertyChanged(() => IsActionControlEnabled);
            }
        }
    }
}
