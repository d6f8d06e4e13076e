/*
 * Groups vacation types by the balance they draw on; Other reads the Fourth columns.
 */
namespace DAL.Workflow
{
    public enum VacationCollectCode
    {
        Annuals = 1,
        DaysOff = 2,
        Holidays = 3,
        Other = 8
    }
}
