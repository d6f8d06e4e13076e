/*
 * One code, Residence 37, the same number as SysRequestTypes.Residence.
 */
namespace DAL.Workflow
{
    public enum enOtherWfRequestType
    {
        Residence = 37
    }
}
