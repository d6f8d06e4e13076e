/*
 * Holds a medical inquiry's date range for one master request. The Hijri strings, and whether
 * FromDate falls before ToDate, are left unchecked.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class MedicalInquiryRequestDto
    {
        public int MasterRequestCode { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime ToDate { get; set; }
        public string ToDateHijri { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
