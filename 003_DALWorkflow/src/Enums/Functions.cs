/*
 * One function code, EditPenaltyRate, with the value 1.
 */
namespace DAL.Workflow
{
    public enum Functions
    {
        EditPenaltyRate = 1
    }
}
