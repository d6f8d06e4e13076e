/*
 * Medical inquiry period for one WfMasterRequest. FromDate and ToDate are each stored as a
 * DateTime and as a separate Hijri string.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class MedicalInquiryRequest
    {
        public int MasterRequestCode { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime ToDate { get; set; }
        public string ToDateHijri { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
