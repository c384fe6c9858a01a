// Stand-in for the Rg.Plugins.Popup package: its start-up call and the back key. A back press
// goes to the top popup first; if the popup does not handle it, the popup is closed.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        public static void Init(object context)
        {
        }

        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup == null)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            if (!popup.SendBackButtonPressed())
                PopupNavigation.Instance.PopAsync();
            return true;
        }
    }
}
