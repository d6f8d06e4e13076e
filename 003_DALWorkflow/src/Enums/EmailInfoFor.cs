/*
 * Four mail information targets, coded 1 to 4 in declaration order.
 */
namespace DAL.Workflow
{
    public enum EmailInfoFor
    {
        Employee = 1,
        Supervisor = 2,
        Sender = 3,
        Receiver = 4
    }
}
