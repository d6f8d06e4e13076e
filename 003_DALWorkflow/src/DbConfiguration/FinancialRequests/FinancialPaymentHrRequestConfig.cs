/*
 * Entity Framework Core mapping for FinancialPaymentHrRequest, a one-to-one extension of a master
 * request that shares its key MasterRequestCode.
 */
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FinancialPaymentHrRequestConfig : IEntityTypeConfiguration<FinancialPaymentHrRequest>
    {
        public void Configure(EntityTypeBuilder<FinancialPaymentHrRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // The shared key is also the foreign key, so each master request has at most one such
            // row, which it reaches through FinancialPaymentHrRequestNavigations.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.FinancialPaymentHrRequestNavigations).HasForeignKey<FinancialPaymentHrRequest>(d => d.MasterRequestCode);
        }
    }
}
