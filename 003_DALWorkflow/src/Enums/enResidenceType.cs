/*
 * Residence document types: 1 for residence, 2 for passport.
 */
namespace DAL.Workflow
{
    public enum enResidenceType
    {
        Residence = 1,
        PassPort = 2
    }
}
