using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    /// <summary>
    /// Entity Framework Core mapping for FinancialPaymentRequest, a one-to-one extension of a
    /// master request that also refers to a payment type and a cost center.
    /// </summary>
    public class FinancialPaymentRequestConfig : IEntityTypeConfiguration<FinancialPaymentRequest>
    {
        public void Configure(EntityTypeBuilder<FinancialPaymentRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // MasterRequestCode is both key and foreign key, so a master request has at most one
            // payment request, which it reaches through FinancialPaymentRequestNavigations.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.FinancialPaymentRequestNavigations).HasForeignKey<FinancialPaymentRequest>(d => d.MasterRequestCode);
            // FinancialPaymentTypeCode and CostCenterCode on the next line are plain many-to-one
            // references that have no navigation back from the other side.
            builder.HasOne(d => d.FinancialPaymentTypeCodeNavigation).WithMany().HasForeignKey(d => d.FinancialPaymentTypeCode);
            builder.HasOne(d => d.CostCenterCodeNavigation).WithMany().HasForeignKey(d => d.CostCenterCode);
        }
    }
}
