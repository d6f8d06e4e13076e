/*
 * Shares MasterRequestCode between ReimbursementRequest and its master request as primary and
 * foreign key, allowing at most one reimbursement row per master request, navigable from either
 * side.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ReimbursementRequestConfig : IEntityTypeConfiguration<ReimbursementRequest>
    {
        public void Configure(EntityTypeBuilder<ReimbursementRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.ReimbursementRequest).HasForeignKey<ReimbursementRequest>(d => d.MasterRequestCode);
        }
    }
}
