/*
 * Names the three menu destinations; each member's casing is kept as written.
 */
namespace RiskAssessmentApp.Models
{
    public enum MenuItemTypeEnum
    {
        Dashboard,
        Create_Risk_Assessment,
        template_Manager
    }
}
