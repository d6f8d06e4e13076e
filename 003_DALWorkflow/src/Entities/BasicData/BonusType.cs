/*
 * Defines a bonus type: names, a type number, an optional amount, an attachment flag, and optional
 * limits by days after hiring and by request count, with linked penalty rules.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class BonusType
    {
        /// <summary>
        /// An empty penalty set means a new instance has no null collection.
        /// </summary>
        public BonusType()
        {
            BonusTypePenaltyNavigations = new HashSet<BonusTypePenalty>();
        }

        public int BonusTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int Type { get; set; }
        public double? Amount { get; set; }
        public bool AttachmentRequired { get; set; }
        public int? DaysCountAfterHiring { get; set; }
        public int? MaxRequestCount { get; set; }
        public byte? MaxRequestCountType { get; set; }

        public virtual ICollection<BonusTypePenalty> BonusTypePenaltyNavigations { get; set; }
    }
}
