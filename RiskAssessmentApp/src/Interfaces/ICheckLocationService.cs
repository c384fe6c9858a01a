/*
 * Shared contract; the Android head answers true when either location permission is missing.
 */
using System.Threading.Tasks;

namespace RiskAssessmentApp.Interfaces
{
    public interface ICheckLocationService
    {
        Task<bool> IsLocationPermissionRequired();
    }
}
