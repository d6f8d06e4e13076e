/*
 * Describes a bonus type: its names, a type code, an optional amount, optional limits on request
 * count and days since hiring, whether an attachment is required, and its penalty rules.
 */
using System.Collections.Generic;

namespace Models.Workflow.BasicData.Dto
{
    public class BonusTypeDto
    {
        public int BonusTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int Type { get; set; }
        public double? Amount { get; set; }
        public int? MaxRequestCount { get; set; }
        public byte? MaxRequestCountType { get; set; }
        public int? DaysCountAfterHiring { get; set; }
        public bool AttachmentRequired { get; set; }
        public ICollection<BonusTypePenaltyDto> BonusTypePenaltyNavigations { get; set; }
    }
}
