/*
 * Maps PurchasesRequestDetail with PurchasesRequestDetailCode as its key, and links many details
 * to one PurchasesRequest through PurchasesRequestCode.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PurchasesRequestDetailConfig : IEntityTypeConfiguration<PurchasesRequestDetail>
    {
        public void Configure(EntityTypeBuilder<PurchasesRequestDetail> builder)
        {
            builder.HasKey(e => e.PurchasesRequestDetailCode);
            // Neither side has a navigation, so the link exists only as the foreign key column and
            // its constraint.
            builder.HasOne<PurchasesRequest>().WithMany().HasForeignKey(d => d.PurchasesRequestCode);
        }
    }
}
