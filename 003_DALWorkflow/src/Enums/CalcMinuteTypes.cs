/*
 * Codes 75 and 76 tell fixed from flexible minute calculation.
 */
namespace DAL.Workflow
{
    public enum CalcMinuteTypes
    {
        Fixed = 75,
        Flexible = 76
    }
}
