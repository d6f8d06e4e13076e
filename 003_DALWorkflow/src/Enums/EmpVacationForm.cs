/*
 * One vacation form code, AllMonth, with the value 1.
 */
namespace DAL.Workflow
{
    public enum EmpVacationForm
    {
        AllMonth = 1
    }
}
