/*
 * Operation codes 1 and 2, for date validation and resignation timing.
 */
namespace DAL.Workflow
{
    public enum Operations
    {
        IgnoreCurrentDateValidations = 1,
        ManageResignationActionBeforeDays = 2
    }
}
