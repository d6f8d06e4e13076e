/*
 * Mail recipient kinds coded 1 to 4, with Pending last at 4.
 */
namespace DAL.Workflow
{
    public enum MailEmployeeType
    {
        Signatory = 1,
        ReceiverOfRequest = 2,
        EmployeeCreatedRequest = 3,
        Pending = 4
    }
}
