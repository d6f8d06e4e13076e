/*
 * Entity for a bank, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Bank
    {
        public int BankCode { get; set; }
    }
}
