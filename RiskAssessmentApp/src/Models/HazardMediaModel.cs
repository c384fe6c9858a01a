/*
 * Describes one media attachment of a hazard: its file name, its file data as a string, its type
 * and its upload state. Setting the type also picks a display icon, and that icon is kept out of
 * both storage and JSON.
 */
using Newtonsoft.Json;
using SQLite;
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace RiskAssessmentApp.Models
{
    public class HazardMediaModel : BaseModel
    {
        public Guid MediaId { get; set; }

        [Ignore]
        [JsonIgnore]
        public ImageSource MediaTypeImage { get; set; }
        public string UploadedFileName { get; set; }
        public string UploadedFileData { get; set; }

        string uploadedFileType;
        public string UploadedFileType
        {
            get
            {
                return uploadedFileType;
            }
            set
            {
                uploadedFileType = value;
                // A blank type, or one matching neither photo nor video, leaves MediaTypeImage as
                // it was. The file name is turned into an ImageSource by implicit conversion, and
                // no change notification is raised for the icon.
                if (!string.IsNullOrWhiteSpace(UploadedFileType))
                {
                    if (UploadedFileType == MediaType.photo.ToString())
                        MediaTypeImage = "mediaPhoto.png";
                    else if (UploadedFileType == MediaType.video.ToString())
                        MediaTypeImage = "mediaVideo.png";
                }
            }
        }

        bool isUploaded;
        public bool IsUploaded
        {
            get
            {
                return isUploaded;
            }
            set
            {
                isUploaded = value;
                RaisePropertyChanged(() => IsUploaded);
            }
        }
    }
}
