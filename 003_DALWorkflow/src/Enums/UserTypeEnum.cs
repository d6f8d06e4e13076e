/*
 * User type codes 41 and 15, equal to UserTypes Self and SpecificUser.
 */
namespace DAL.Workflow
{
    public enum UserTypeEnum
    {
        CurrentEmployeeBossfromAttend = 41,
        SpecificUser = 15
    }
}
