/*
 * Makes loan type details a one-to-one extension of the principal behind LoanTypeCodeNavigation.
 * LoanTypeCode is both the key and the foreign key, so each principal has at most one details row.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LoanTypeDetialsConfig : IEntityTypeConfiguration<LoanTypeDetials>
    {
        public void Configure(EntityTypeBuilder<LoanTypeDetials> builder)
        {
            builder.HasKey(e => e.LoanTypeCode);

            builder.HasOne(d => d.LoanTypeCodeNavigation)
                .WithOne(p => p.LoanTypeDetialsNavigation)
                .HasForeignKey<LoanTypeDetials>(d => d.LoanTypeCode);
        }
    }
}
