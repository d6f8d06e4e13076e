/*
 * Holds one air ticket condition code, RoundTrip, fixed at 7.
 */
namespace DAL.Workflow
{
    public enum AirTicketConditions
    {
        RoundTrip = 7
    }
}
