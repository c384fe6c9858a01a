// Stand-in for the Rg.Plugins.Popup package: a page shown over the current page, with the
// animation the XAML names (kept, not played). Its parent is the application while it is shown.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public IPopupAnimation Animation { get; set; }

        // Not handled by default: the back key closes the popup.
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
