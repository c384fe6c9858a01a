/*
 * Describes one template in a list: its reference, title, description and last update time as
 * received, plus display state that is kept out of JSON. That display state is a short
 * description, a status icon, read-more text and a line limit for the description, and each of
 * these raises PropertyChanged on every assignment.
 */
using System;
using Xamarin.Forms;
namespace RiskAssessmentApp.Models
{
    public class TemplateManagerResponseModel : BaseResponseModel , System.ComponentModel.INotifyPropertyChanged
    {
        public string TemplateReference { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime LastUpdated { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        string _smallDescription;
        public string smallDescription
        {
            get { return _smallDescription; }
            set
            {
                _smallDescription = value;
                OnPropertyChanged("smallDescription");
            }
        }

        /// <summary>
        /// Starts as the incomplete icon, with the file name turned into an ImageSource by implicit
        /// conversion.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]

        ImageSource statusImage = "IncompleteIcon.png";
        public ImageSource StatusImage
        {
            get { return statusImage; }
            set
            {
                statusImage = value;
                OnPropertyChanged("StatusImage");
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        string _readMoreText;
        public string readMoreText
        {
            get { return _readMoreText; }
            set
            {
                _readMoreText = value;
                OnPropertyChanged("readMoreText");
            }
        }
        /// <summary>
        /// Starts at -1, which Xamarin.Forms Label.MaxLines treats as no limit.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        int _maxLinesDescription = -1;
        public int MaxLinesDescription
        {
            get { return _maxLinesDescription; }
            set
            {
                _maxLinesDescription = value;
                OnPropertyChanged("MaxLinesDescription");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass their names explicitly, so CallerMemberName only applies when this is
        /// called without a name.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
