/*
 * Entity Framework Core mapping for PromotionReasons that uses PromotionReasonCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PromotionReasonsConfig : IEntityTypeConfiguration<PromotionReasons>
    {
        public void Configure(EntityTypeBuilder<PromotionReasons> builder)
        {
            builder.HasKey(e => e.PromotionReasonCode);
        }
    }
}
