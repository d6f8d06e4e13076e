/*
 * Entity Framework Core mapping for PromotionRequestCondition, keyed by
 * PromotionRequestConditionCode, linking a promotion request to a position condition.
 */
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PromotionRequestConditionConfig : IEntityTypeConfiguration<PromotionRequestCondition>
    {
        public void Configure(EntityTypeBuilder<PromotionRequestCondition> builder)
        {
            builder.HasKey(e => e.PromotionRequestConditionCode);

            // The parent side reaches these rows through PromotionRequestConditionNangation,
            // matched on PromotionRequestCode; the condition row has no navigation to its request.
            builder.HasOne<PromotionRequest>()
                .WithMany(p => p.PromotionRequestConditionNangation)
                .HasForeignKey(d => d.PromotionRequestCode);

            // PositionConditionCode refers to the PositionCondition entity, which in turn points
            // to a Condition by ConditionCode.
            builder.HasOne(d => d.PositionConditionCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.PositionConditionCode);
        }
    }
}
