/*
 * Configures EmployeeDelegationRequest as a one-to-one dependent of its master request, keyed by
 * MasterRequestCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeeDelegationRequestConfig : IEntityTypeConfiguration<EmployeeDelegationRequest>
    {
        public void Configure(EntityTypeBuilder<EmployeeDelegationRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // The shared key limits each master request to one delegation row, reachable from it
            // through EmployeeDelegationRequestNavigations.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.EmployeeDelegationRequestNavigations).HasForeignKey<EmployeeDelegationRequest>(d => d.MasterRequestCode);
        }
    }
}
