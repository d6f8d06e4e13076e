/*
 * One master request code, BusinessTrip, with the value 58.
 */
namespace DAL.Workflow
{
    public enum MasterRequestTypes
    {
        BusinessTrip = 58
    }
}
