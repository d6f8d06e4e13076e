using System.Collections.Generic;

namespace Models.Workflow
{
    /// <summary>
    /// Answer of a request save: its code and the addresses that were mailed.
    /// </summary>
    public class MasterRequestPostResponseDto
    {
        public int MasterRequestCode { get; set; }
        public List<EmployeeDto> lstMailAddresses { get; set; }
    }
}
