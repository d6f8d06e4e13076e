/*
 * Entity Framework Core mapping for PromotionRequestSignature that declares no key, so its key
 * comes from conventions or attributes on the entity.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PromotionRequestSignatureConfig : IEntityTypeConfiguration<PromotionRequestSignature>
    {
        public void Configure(EntityTypeBuilder<PromotionRequestSignature> builder)
        {
            // Two-way link: the signature reaches its request through
            // PromotionRequestCodeNavigation, and the request lists signatures in
            // PromotionRequestSignatureNavigation.
            builder.HasOne(d => d.PromotionRequestCodeNavigation)
                .WithMany(p => p.PromotionRequestSignatureNavigation)
                .HasForeignKey(d => d.PromotionRequestCode);

            // UserCode refers to the signing security user.
            builder.HasOne(d => d.SecurityUserCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.UserCode);
        }
    }
}
