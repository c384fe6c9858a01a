/*
 * Describes one menu entry: an identifier from MenuItemTypeEnum, a title and an icon.
 */
using Xamarin.Forms;

namespace RiskAssessmentApp.Models
{
    public class MenuItems
    {
        public MenuItemTypeEnum Id { get; set; }

        public string Title { get; set; }

        public ImageSource Icon { get; set; }
    }
}
