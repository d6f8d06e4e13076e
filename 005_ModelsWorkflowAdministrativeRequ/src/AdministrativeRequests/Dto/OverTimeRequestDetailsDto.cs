using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class OverTimeRequestDetailsDto
    {
        public long OverTimeRequestId { get; set; }
        /// <summary>
        /// Each detail row holds a single date under the parent OverTimeRequestId.
        /// </summary>
        public DateTime RequestDetailDate { get; set; }
    }
}
