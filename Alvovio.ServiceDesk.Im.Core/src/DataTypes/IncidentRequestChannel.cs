namespace Alvovio.ServiceDesk.Im.Core.DataTypes
{
    /// <summary>
    /// The numbers are set explicitly because they are stored in the Issue table; keep existing
    /// values when adding channels.
    /// </summary>
    public enum IncidentRequestChannel // It is mapped to the Issue Table

    {
        ServiceCatalog = 0,
        TechnicianPage = 1,
        Email = 2,
        EmailManagement = 3,
        RemediationService = 4,
        CustomEntryPoint = 5
    }
}
