/*
 * Entity Framework Core mapping for FinancialPaymentHrRequestDetail, holding cost-center lines
 * under a FinancialPaymentHrRequest.
 */
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FinancialPaymentHrRequestDetailConfig : IEntityTypeConfiguration<FinancialPaymentHrRequestDetail>
    {
        public void Configure(EntityTypeBuilder<FinancialPaymentHrRequestDetail> builder)
        {
            // Composite key: a request can hold several cost centers, but each cost center appears
            // at most once in a request.
            builder.HasKey(e => new { e.MasterRequestCode, e.CostCenterCode });
            // Parent link on MasterRequestCode with no navigation back from the detail; the parent
            // lists these rows in FinancialPaymentHrRequestDetails.
            builder.HasOne<FinancialPaymentHrRequest>().WithMany(p => p.FinancialPaymentHrRequestDetails).HasForeignKey(d => d.MasterRequestCode);
            builder.HasOne(d => d.CostCenterCodeNavigation).WithMany().HasForeignKey(d => d.CostCenterCode);
        }
    }
}
