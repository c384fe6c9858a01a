// Stand-in for the Rg.Plugins.Popup package: the namespace of its INavigation extensions.

namespace Rg.Plugins.Popup.Extensions
{
    // The app imports this namespace but calls none of its extension methods.
    public static class NavigationExtensions
    {
    }
}
