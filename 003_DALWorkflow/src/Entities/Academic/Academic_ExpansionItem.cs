/*
 * Partial entity class with a readable and settable integer ExpansionItemCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ExpansionItem
    {
        public int ExpansionItemCode { get; set; }
    }
}
