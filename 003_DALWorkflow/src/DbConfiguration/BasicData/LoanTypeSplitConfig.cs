/*
 * Uses LoanTypeCode as both the primary key and the foreign key to the principal behind
 * LoanTypeCodeNavigation, whose LoanTypeSplitNavigation points back. As a result, there is at most
 * one split row per principal.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LoanTypeSplitConfig : IEntityTypeConfiguration<LoanTypeSplit>
    {
        public void Configure(EntityTypeBuilder<LoanTypeSplit> builder)
        {
            builder.HasKey(e => e.LoanTypeCode);

            builder.HasOne(d => d.LoanTypeCodeNavigation)
                .WithOne(p => p.LoanTypeSplitNavigation)
                .HasForeignKey<LoanTypeSplit>(d => d.LoanTypeCode);
        }
    }
}
