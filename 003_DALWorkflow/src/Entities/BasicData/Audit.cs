/*
 * Groups the creator, the creation date and an optional modification date; RecommendationType
 * embeds it.
 */
using System;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class Audit
    {
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? ModificationDate { get; set; }
    }
}
