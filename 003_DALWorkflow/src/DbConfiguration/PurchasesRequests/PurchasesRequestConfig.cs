/*
 * Maps PurchasesRequest for EF Core with PurchasesRequestCode as the primary key, joined
 * one-to-one to its master request.
 */
using DAL.Workflow.Entities.PurchasesRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PurchasesRequestConfig : IEntityTypeConfiguration<PurchasesRequest>
    {
        public void Configure(EntityTypeBuilder<PurchasesRequest> builder)
        {
            builder.HasKey(e => e.PurchasesRequestCode);
            // The foreign key MasterRequestCode is on PurchasesRequest, so the master row must
            // exist before this one is inserted.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.PurchasesRequest).HasForeignKey<PurchasesRequest>(d => d.MasterRequestCode);
        }
    }
}
