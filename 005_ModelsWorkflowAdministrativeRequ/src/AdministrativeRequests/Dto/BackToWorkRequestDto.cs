/*
 * A back-to-work request keyed by its master request, holding the return date in both Gregorian
 * and Hijri forms.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class BackToWorkRequestDto
    {
        public int MasterRequestCode { get; set; }
        public DateTime BackToWorkDate { get; set; }
        public string BackToWorkDateHijri { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
