// Stand-in for the Plugin.Permissions package: the device's permission prompts. The device user
// grants every permission except those named in RISKAPP_DENIED_PERMISSIONS (a comma list of
// Permission names), read each time a permission is checked or requested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public partial class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(StatusOf(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));
        }

        static PermissionStatus StatusOf(Permission permission)
        {
            var denied = (Environment.GetEnvironmentVariable("RISKAPP_DENIED_PERMISSIONS") ?? "")
                .Split(',')
                .Select(name => name.Trim());
            return denied.Contains(permission.ToString(), StringComparer.OrdinalIgnoreCase)
                ? PermissionStatus.Denied
                : PermissionStatus.Granted;
        }
    }
}
