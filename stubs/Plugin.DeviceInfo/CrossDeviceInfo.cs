// Stand-in for the Plugin.DeviceInfo package: the app version the device reports, read from the
// app's assembly.
using System;
using System.Linq;
using System.Reflection;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        /// <summary>
        /// major.minor.build of the loaded RiskAssessmentApp assembly, else of the entry assembly.
        /// Read by a static initialiser, so it never throws.
        /// </summary>
        public string AppVersion
        {
            get
            {
                var assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "RiskAssessmentApp")
                    ?? Assembly.GetEntryAssembly();
                var version = assembly?.GetName().Version;
                return version == null ? "0.0.0" : version.ToString(3);
            }
        }
    }
}
