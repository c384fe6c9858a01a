// Stand-in for the Xamarin.Essentials package (whose device APIs throw on this platform): the
// device's position, taken from RISKAPP_LOCATION ("lat,lon") when it is asked for; no position
// when that is unset. The answer is at once, so accuracy and timeout play no part.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        High
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var setting = Environment.GetEnvironmentVariable("RISKAPP_LOCATION");
            if (string.IsNullOrEmpty(setting))
                return Task.FromResult<Location>(null);

            var parts = setting.Split(',');
            return Task.FromResult(new Location(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }
}
