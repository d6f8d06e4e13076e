/*
 * Pairs a short penalty code with its int penalty category code.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class PenaltiesListDto
    {
        public short PenaltyCode { get; set; }
        public int PenaltyCategoryCode { get; set; }
    }
}
