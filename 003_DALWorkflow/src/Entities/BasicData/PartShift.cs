/*
 * Entity for a part shift, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class PartShift
    {
        public int PartShiftCode { get; set; }
    }
}
