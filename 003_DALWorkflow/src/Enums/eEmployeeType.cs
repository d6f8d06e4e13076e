/*
 * Employee role codes 1 to 4, each unique.
 */
namespace DAL.Workflow
{
    public enum eEmployeeType
    {
        GeneralManager = 1,
        SectorDirector = 2,
        Employee = 3,
        CadresManager = 4
    }
}
