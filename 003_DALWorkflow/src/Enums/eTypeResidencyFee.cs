/*
 * Residency fee type codes 1 to 5, each unique.
 */
namespace DAL.Workflow
{
    public enum eTypeResidencyFee
    {
        VAT = 1,
        Insurance = 2,
        Police = 3,
        Customs = 4,
        PassPort = 5
    }
}
