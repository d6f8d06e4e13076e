/*
 * An introduction letter request tied to a master request. It holds a required letter type and an
 * optional authority, with navigation fields for each.
 */
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class IntroductionletterRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int LetterTypeCode { get; set; }
        /// <summary>
        /// AuthorityCode is nullable, so a letter may have no authority.
        /// </summary>
        public int? AuthorityCode { get; set; }
        public letterTypeDto letterTypeCodeNavigation { get; set; }
        public LetterAuthorityDto AuthorityCodeNavigation { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
