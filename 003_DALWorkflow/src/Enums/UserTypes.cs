/*
 * User type codes. Emp and Employee alias 0, and Self 41 and SpecificUser 15 match UserTypeEnum.
 */
namespace DAL.Workflow
{
    public enum UserTypes
    {
        Emp = 0,
        Self = 41,
        Requester = 46,
        Manager = 2,
        SpecificUser = 15,
        Creator = 42,
        AlternativeManager = 43,
        RequestDateAuthority = 44,
        CreatedBy = 45,
        Employee = 0
    }
}
