namespace DAL.Workflow.Entities.BasicData
{
    public partial class FingerPrintType
    {
        public int FingerPrintTypeCode { get; set; }
        public int RequestMaxNumberInMonth { get; set; }
    }
}
