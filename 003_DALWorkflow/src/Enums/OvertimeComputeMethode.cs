/*
 * Overtime computation codes: 1 for EgyptianLow, 2 for OpenLaw.
 */
namespace DAL.Workflow
{
    public enum OvertimeComputeMethode
    {
        EgyptianLow = 1,
        OpenLaw = 2
    }
}
