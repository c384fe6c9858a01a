// Stand-in for the Xam.Plugin.Media package: the entry point CrossMedia.Current.
namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }
}
