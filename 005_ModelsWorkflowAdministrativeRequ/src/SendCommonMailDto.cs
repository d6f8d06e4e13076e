/*
 * Carries the request type, track and long request id of a mail, the acting user code, the
 * recipient employees in lstMailAddresses and the template to use.
 */
using System.Collections.Generic;

namespace Models.Workflow
{
    public class SendCommonMailDto
    {
        public int RequestTypeId { get; set; }
        public int TrackCode { get; set; }
        public long RequestId { get; set; }
        public int ActionBy { get; set; }
        public List<EmployeeDto> lstMailAddresses { get; set; }
        public EmailTemplateDto EmailTemplateDto { get; set; }
    }
}
