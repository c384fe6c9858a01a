// Stand-in for the Xamarin.Essentials package: its start-up call and the permission answers the
// activity hands on. Nothing here waits on a permission request, so both only take the call.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}
