/*
 * Models for hazards grouped under activities, stored with SQLite and bound to the UI.
 * HazardListModel is one hazard row whose Status, StatusImage and IsMediaAvailable setters notify
 * bindings on every assignment. HazardMainModel is an activity row that holds a HazardJsonList
 * string next to an unstored HazardList collection.
 */
namespace RiskAssessmentApp.Models
{
    using System;
    using System.Collections.ObjectModel;
    using SQLite;
    using Xamarin.Forms;

    /// <summary>
    /// Derives from BaseRequestModel, so a hazard row can serialize itself to JSON and raise change
    /// notifications.
    /// </summary>
    public class HazardListModel : BaseRequestModel
    {
        [PrimaryKey]
        public Guid SubId { get; set; }

        public string Person { get; set; }

        public string DueDate { get; set; }

        public string title { get; set; }

        public string subtitle { get; set; }

        private string status;
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                RaisePropertyChanged(() => Status);
            }
        }


        public string Action { get; set; }

        ImageSource statusImage;


        /// <summary>
        /// Ignored by both SQLite and JSON, so the image is not saved; StatusImageName is a plain
        /// string that both of them keep.
        /// </summary>
        [Ignore, Newtonsoft.Json.JsonIgnore]
        public ImageSource StatusImage
        {
            get { return statusImage; }
            set
            {
                statusImage = value;
                RaisePropertyChanged(() => StatusImage);
            }
        }

        public string StatusImageName { get; set; }

        public string ControlMeasure { get; set; }

        public int CLikelyHoodIndex { get; set; }
        public int CSaverityIndex { get; set; }
        public int PLikelyHoodIndex { get; set; }
        public int PSaverityIndex { get; set; }

        public int CLikelyHoodOptionValue { get; set; }
        public int CSaverityOptionValue { get; set; }
        public int PLikelyHoodOptionValue { get; set; }
        public int PSaverityOptionValue { get; set; }

        public int SelectedHazardTypeIndex { get; set; }

        public string HazardTypeOptionValue { get; set; }

        /// <summary>
        /// Ignore keeps these collections out of the SQLite table, but they are still written by
        /// Serialize, since they lack JsonIgnore.
        /// </summary>
        [Ignore]
        public ObservableCollection<HazardActionModel> HazardActionList { get; set; }

        [Ignore]
        public ObservableCollection<HazardMediaModel> HazardMediaList { get; set; }


        bool isMediaAvailable;
        [Ignore]
        public bool IsMediaAvailable
        {
            get { return isMediaAvailable; }
            set
            {
                isMediaAvailable = value;
                RaisePropertyChanged(() => IsMediaAvailable);
            }
        }

    }

    public class HazardMainModel : BaseModel
    {
        public Guid MainId { get; set; }
        /// <summary>
        /// ActivityId is the auto-increment key, while MainId and ReferenceId are ordinary Guid
        /// columns with no key attribute.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ActivityId { get; set; }

        public int? TemplateActivityId { get; set; }
        public Guid ReferenceId { get; set; }

        public string ActivityName { get; set; }

        public string HazardJsonList { get; set; }

        [Ignore]
        public ObservableCollection<HazardListModel> HazardList { get; set; }



    }


}
