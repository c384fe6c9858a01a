/*
 * Taller than wide gives the portrait background; otherwise, a square included, the landscape one.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp.Services
{
    public static class ManageBackground
    {
        public static ImageSource GetBackgroundImage(double height, double width)
        {
            return height > width ? Constants.BackgroundImage : Constants.BackgroundLandscapeImage;
        }
    }
}
