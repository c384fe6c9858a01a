namespace RiskAssessmentApp.Interfaces
{
    /// <summary>
    /// Colours the device status bar; each platform head registers its implementation.
    /// </summary>
    public interface IStatusBarStyleManager
    {
        void SetHexTheme();
        void SetWhiteTheme();
    }
}
