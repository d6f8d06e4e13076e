/*
 * Entity Framework Core mapping for PromotionRequestDetail, keyed by PromotionRequestDetailCode,
 * with lines under a PromotionRequest that each refer to a band.
 */
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PromotionRequestDetailConfig : IEntityTypeConfiguration<PromotionRequestDetail>
    {
        public void Configure(EntityTypeBuilder<PromotionRequestDetail> builder)
        {
            builder.HasKey(e => e.PromotionRequestDetailCode);

            // The request lists its details in PromotionRequestDetailNavigation, matched on
            // PromotionRequestCode; the detail has no navigation back to it.
            builder.HasOne<PromotionRequest>()
                .WithMany(p => p.PromotionRequestDetailNavigation)
                .HasForeignKey(d => d.PromotionRequestCode);

            // BandCode is the foreign key, and the navigation it fills is named
            // BasisCodeNavigation.
            builder.HasOne(d => d.BasisCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.BandCode);
        }
    }
}
