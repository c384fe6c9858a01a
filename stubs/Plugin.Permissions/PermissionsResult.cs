// Stand-in for the Plugin.Permissions package: the permission answers the activity hands on.
// Requests here are answered at once, so there is nothing waiting for them.
namespace Plugin.Permissions
{
    public partial class PermissionsImplementation
    {
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
