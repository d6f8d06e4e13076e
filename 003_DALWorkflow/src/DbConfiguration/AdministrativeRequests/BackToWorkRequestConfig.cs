/*
 * Maps BackToWorkRequest one-to-one onto its master request, sharing MasterRequestCode as primary
 * and foreign key.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BackToWorkRequestConfig : IEntityTypeConfiguration<BackToWorkRequest>
    {
        public void Configure(EntityTypeBuilder<BackToWorkRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // Naming both navigations lets either side be included in queries, and the shared key
            // allows one back-to-work row per master request.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.BackToWorkRequest).HasForeignKey<BackToWorkRequest>(d => d.MasterRequestCode);
        }
    }
}
