/*
 * Adds a back-to-work date to one WfMasterRequest, reached through MasterRequestCodeNavigation.
 * The date is stored as a DateTime and as a separate Hijri string.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class BackToWorkRequest
    {
        public int MasterRequestCode { get; set; }
        public DateTime BackToWorkDate { get; set; }
        public string BackToWorkDateHijri { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
