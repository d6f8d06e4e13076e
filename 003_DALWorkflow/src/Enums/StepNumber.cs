/*
 * One step code, First, with the value 1.
 */
namespace DAL.Workflow
{
    public enum StepNumber
    {
        First = 1
    }
}
