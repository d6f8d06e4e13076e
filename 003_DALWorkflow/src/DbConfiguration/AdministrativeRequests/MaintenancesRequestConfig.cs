/*
 * Maps MaintenancesRequest to a single master request through the shared MasterRequestCode key and
 * to a maintenance type through MaintenanceTypeCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MaintenancesRequestConfig : IEntityTypeConfiguration<MaintenancesRequest>
    {
        public void Configure(EntityTypeBuilder<MaintenancesRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.WFMasterRequestsCodeNavigation).WithOne(p => p.MaintenancesRequestNavigations).HasForeignKey<MaintenancesRequest>(d => d.MasterRequestCode);
            // Many maintenance requests can point at the same type; the type entity keeps no
            // collection of them.
            builder.HasOne(d => d.WFMaintenanceTypeCodeNavigation).WithMany().HasForeignKey(d => d.MaintenanceTypeCode);
        }
    }
}
