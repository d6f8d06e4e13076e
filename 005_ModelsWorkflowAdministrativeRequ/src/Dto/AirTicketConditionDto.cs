/*
 * Describes a ticket condition by its code and names in two languages, with two optional flags,
 * and links back to the air ticket requests that use the condition.
 */
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketConditionDto
    {
        #region Parameters 
        public int AirTicketConditionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool? ForReturnTicketOnly { get; set; }
        public bool? ShowInRetrieveRequestReport { get; set; }
        public virtual ICollection<AirTicketRequestDto> AirTicketRequests { get; set; }
        #endregion
    }
}
