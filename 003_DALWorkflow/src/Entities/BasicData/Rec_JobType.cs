/*
 * Entity holding only the JobTypeCode integer.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Rec_JobType
    {
        public int JobTypeCode { get; set; }
    }
}
