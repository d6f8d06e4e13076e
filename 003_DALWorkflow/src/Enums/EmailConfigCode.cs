/*
 * Mail configuration codes. Disclaimer requests take 1 to 3 and resignation requests take 4 to 6,
 * each in Production, Indirect, InSalary order.
 */
namespace DAL.Workflow
{
    public enum EmailConfigCode
    {
        DisclaimerRequestEmployeeProduction = 1,
        DisclaimerRequestEmployeeIndirect = 2,
        DisclaimerRequestEmployeeInSalary = 3,
        ResignationRequestEmployeeProduction = 4,
        ResignationRequestEmployeeIndirect = 5,
        ResignationRequestEmployeeInSalary = 6
    }
}
