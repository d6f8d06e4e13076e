/*
 * Request type codes 9 to 11 for resignation, disclaimer and vacation.
 */
namespace DAL.Workflow
{
    public enum eRequestType
    {
        Resignation = 9,
        Disclaimer = 10,
        Vacation = 11
    }
}
