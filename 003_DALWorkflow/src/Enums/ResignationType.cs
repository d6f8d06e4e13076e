/*
 * One resignation type code, Straightforward, with the value 1.
 */
namespace DAL.Workflow
{
    public enum ResignationType
    {
        Straightforward = 1
    }
}
