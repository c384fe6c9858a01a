// Stand-in for the Plugin.DeviceInfo package: what the device tells about itself, read from this
// machine and the app's assembly each time a member is read.
using System;
using System.IO;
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

        public string Id => File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;

        public string Model
        {
            get
            {
                try
                {
                    var name = File.ReadAllText("/sys/devices/virtual/dmi/id/product_name").Trim();
                    if (name.Length > 0)
                        return name;
                }
                catch (Exception)
                {
                }
                return Environment.MachineName;
            }
        }
    }
}
