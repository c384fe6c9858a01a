// Stand-in for the Plugin.Permissions package: the entry point CrossPermissions.Current.
namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }
}
