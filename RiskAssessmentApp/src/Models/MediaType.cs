namespace RiskAssessmentApp.Models
{
    /// <summary>
    /// Lower-case names: ToString() is stored and sent as the attachment type.
    /// </summary>
    public enum MediaType
    {
        photo,
        video
    }
}
