/*
 * Entity Framework Core mapping for LoanRequestSplitDetail that declares no key, so its key comes
 * from EF Core conventions or attributes on the entity.
 */
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LoanRequestSplitDetailConfig : IEntityTypeConfiguration<LoanRequestSplitDetail>
    {
        public void Configure(EntityTypeBuilder<LoanRequestSplitDetail> builder)
        {
            // Each split row belongs to one LoanRequest through LoanRequestId; only the loan side
            // has a navigation, LoanRequestSplitDetails.
            builder.HasOne<LoanRequest>()
                .WithMany(p => p.LoanRequestSplitDetails)
                .HasForeignKey(d => d.LoanRequestId);
        }
    }
}
