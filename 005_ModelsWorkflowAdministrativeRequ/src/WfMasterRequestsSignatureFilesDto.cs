namespace Models.Workflow
{
    /// <summary>
    /// A file attached to a signature; StepNumber is copied from the signature for grouping.
    /// </summary>
    public class WfMasterRequestsSignatureFilesDto
    {
        public int MasterRequestSignatureFileCode { get; set; }
        public int MasterRequestSignatureCode { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string Filebase64 { get; set; }
        public int StepNumber { get; set; }
    }
}
