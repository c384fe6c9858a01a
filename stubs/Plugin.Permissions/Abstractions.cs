// Stand-in for the Plugin.Permissions package: the permission and status values the app uses,
// and the two types it names in aliases.
using System;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        LocationWhenInUse,
        Photos,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public class PermissionException : Exception
    {
    }

    public class PermissionRequestResult
    {
    }
}
