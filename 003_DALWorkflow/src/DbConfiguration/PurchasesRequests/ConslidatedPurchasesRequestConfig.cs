/*
 * Entity Framework Core mapping for ConslidatedPurchasesRequest, keyed by
 * ConslidatedPurchasesRequestCode and tied one-to-one to a master request.
 */
using DAL.Workflow.Entities.PurchasesRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ConslidatedPurchasesRequestConfig : IEntityTypeConfiguration<ConslidatedPurchasesRequest>
    {
        public void Configure(EntityTypeBuilder<ConslidatedPurchasesRequest> builder)
        {
            builder.HasKey(e => e.ConslidatedPurchasesRequestCode);
            // Here the foreign key MasterRequestCode is separate from the primary key, so EF Core
            // puts a unique index on it and each master request gets at most one such row.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.ConslidatedPurchasesRequest).HasForeignKey<ConslidatedPurchasesRequest>(d => d.MasterRequestCode);
        }
    }
}
