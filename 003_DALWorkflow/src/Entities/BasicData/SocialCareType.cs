/*
 * Defines a social care type with names and its detail rows per level.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class SocialCareType
    {
        /// <summary>
        /// The detail rows start in an empty set, not null.
        /// </summary>
        public SocialCareType()
        {
            SocialCareTypeDetialsNavigation = new HashSet<SocialCareTypeDetials>();
        }

        public int SocialCareTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }

        public virtual ICollection<SocialCareTypeDetials> SocialCareTypeDetialsNavigation { get; set; }
    }
}
