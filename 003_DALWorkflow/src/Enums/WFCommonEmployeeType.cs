/*
 * Employee role codes 1, 2 and 4, with no member at 3.
 */
namespace DAL.Workflow
{
    public enum WFCommonEmployeeType
    {
        Requester = 1,
        Manager = 2,
        HrManager = 4
    }
}
