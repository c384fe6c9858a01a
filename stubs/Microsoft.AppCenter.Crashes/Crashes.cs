// Stand-in for the Microsoft.AppCenter.Crashes package: the crash-reporting service. A reported
// error is written to the console (standard error).
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            Console.Error.WriteLine("Crashes.TrackError: " + exception);
            if (properties != null)
            {
                foreach (var property in properties)
                    Console.Error.WriteLine("  " + property.Key + " = " + property.Value);
            }
        }
    }
}
