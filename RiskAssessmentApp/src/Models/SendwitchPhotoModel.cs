/*
 * Declares an empty class with only a default constructor.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp.Models
{
    public class SendwitchPhotoModel
    {
        public SendwitchPhotoModel()
        {
        }
    }
}
