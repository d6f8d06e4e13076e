namespace Models.Workflow.MasterRequest.Dto
{
    /// <summary>
    /// A request attachment; Filebase64 is filled when the file is read back.
    /// </summary>
    public class WfMasterRequestsFileDto
    {
        public int MasterRequestCode { get; set; }
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
    }
}
