// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS, Android.Runtime,
// Android.Locations, Android.Manifest): activities, their start and the few OS values the head
// reads. An activity is started on the UI thread; DeviceScreen keeps the ones not finished.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Views;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Icon { get; set; }
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    public class Activity : Context
    {
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void Finish()
        {
            IsFinishing = true;
            // Finish here removes the activity from the stub's screen list at once, while on
            // Android the activity is destroyed later, after its lifecycle callbacks.
            DeviceScreen.Finished(this);
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }
}

namespace Android.Content
{
    public abstract class Context
    {
        public Resources Resources { get; } = new Resources();

        public void StartActivity(Type type)
        {
            DeviceScreen.StartActivity(type);
        }

        // The device user has granted every permission but those named in RISKAPP_DENIED_PERMISSIONS.
        public Permission CheckSelfPermission(string permission)
        {
            // Unlike Android, which reports the user's real grant, an unset variable here splits
            // into one empty name, so every permission comes back Granted.
            var denied = (Environment.GetEnvironmentVariable("RISKAPP_DENIED_PERMISSIONS") ?? "").Split(',');
            return Array.Exists(denied, name => name.Trim() == permission) ? Permission.Denied : Permission.Granted;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
    }

    public class ColorStateList
    {
        ColorStateList(Graphics.Color color)
        {
            DefaultColor = color;
        }

        public Graphics.Color DefaultColor { get; }

        public static ColorStateList ValueOf(Graphics.Color color)
        {
            return new ColorStateList(color);
        }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Tiramisu = 33
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// SdkInt is fixed at Tiramisu (33) in this stub, while on a device it is the API level
            /// of the running Android version.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public sealed class StrictMode
    {
    }
}

namespace Android.OS.Strictmode
{
    public abstract class Violation : Exception
    {
    }
}

namespace Android.Locations
{
    public class LocationManager
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
