/*
 * Hierarchy level codes 1 to 3, matching the WFHirarchyTypeRealated numbers in EnumLists.
 */
namespace DAL.Workflow
{
    public enum HirarchyType
    {
        Division = 1,
        Section = 2,
        Department = 3
    }
}
