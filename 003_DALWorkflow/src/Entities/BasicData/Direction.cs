/*
 * Entity for a direction, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Direction
    {
        public int DirectionCode { get; set; }
    }
}
