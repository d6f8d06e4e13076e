/*
 * Entity Framework Core mapping for BonusesRequest, a one-to-one extension of a master request
 * that also refers to a bonus type.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BonusesRequestConfig : IEntityTypeConfiguration<BonusesRequest>
    {
        public void Configure(EntityTypeBuilder<BonusesRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            // MasterRequestCode is both key and foreign key, so a master request has at most one
            // bonus request, which it reaches through BonusesRequestNavigations.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithOne(p => p.BonusesRequestNavigations)
                .HasForeignKey<BonusesRequest>(d => d.MasterRequestCode);

            // BonusTypeCode is a many-to-one reference; many requests can share one bonus type.
            builder.HasOne(d => d.BonusTypeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.BonusTypeCode);
        }
    }
}
