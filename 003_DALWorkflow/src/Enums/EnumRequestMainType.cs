/*
 * One main type code, Standard, at 0, which is also the enum's default value.
 */
namespace DAL.Workflow
{
    public enum EnumRequestMainType
    {
        Standard = 0
    }
}
