/*
 * Main type codes with aliases: New and Request share 0, and Canceled and Cancelation share 1.
 */
namespace DAL.Workflow
{
    public enum MainTypes
    {
        New = 0,
        Canceled = 1,
        Cancelation = 1,
        Request = 0
    }
}
