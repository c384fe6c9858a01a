/*
 * Android side of the location permission check, registered with the Xamarin.Forms dependency
 * service by the assembly attribute. It reads whichever activity CrossCurrentActivity holds at
 * call time, which MainActivity sets up, and reports whether either location permission is still
 * missing.
 */
using RiskAssessmentApp.Interfaces;
using System;
using System.Threading.Tasks;
using Android.Locations;
using Android.Content.PM;
using static Android.Manifest;
using Android;
using Android.Content;
using RiskAssessmentApp.Droid.InterfaceImplementation;
using Plugin.CurrentActivity;
using Android.Runtime;

[assembly: Xamarin.Forms.Dependency(typeof(CheckLocationService))]
namespace RiskAssessmentApp.Droid.InterfaceImplementation
{
    public class CheckLocationService : ICheckLocationService
    {
        public async Task<bool> IsLocationPermissionRequired()
        {
            try
            {
                bool isLocationPermissionRequired = false;

                var myActivity =  CrossCurrentActivity.Current.Activity;
                // Both coarse and fine must be granted: coarse granted but fine denied still gives
                // true.
                if (myActivity.CheckSelfPermission(Android.Manifest.Permission.AccessCoarseLocation) != Android.Content.PM.Permission.Granted ||
                    myActivity.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Android.Content.PM.Permission.Granted)
                {
                    isLocationPermissionRequired = true;
                }
                return isLocationPermissionRequired;
            }
            catch (Exception exception)
            {

                Console.WriteLine(exception.Message);
                // Any failure, such as having no current activity, is logged and reported as not
                // required.
                return false;
            }
        }
    }
}
