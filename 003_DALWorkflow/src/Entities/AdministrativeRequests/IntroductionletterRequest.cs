/*
 * Introduction-letter details for one WfMasterRequest: a required LetterType and an optional
 * LetterAuthority.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class IntroductionletterRequest
    {
        public int MasterRequestCode { get; set; }
        public int LetterTypeCode { get; set; }
        /// <summary>
        /// AuthorityCode is nullable, so a letter can have no authority, and
        /// AuthorityCodeNavigation then has no row to load.
        /// </summary>
        public int? AuthorityCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual LetterType letterTypeCodeNavigation { get; set; }
        public virtual LetterAuthority AuthorityCodeNavigation { get; set; }
    }
}
