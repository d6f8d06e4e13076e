/*
 * Makes HousingEmployeeRequest share MasterRequestCode with its master request as primary and
 * foreign key, so each master request has at most one housing row, reached through
 * HousingEmployeeRequestNavigations.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class HousingEmployeeRequestConfig : IEntityTypeConfiguration<HousingEmployeeRequest>
    {
        public void Configure(EntityTypeBuilder<HousingEmployeeRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestsCodeNavigation).WithOne(p => p.HousingEmployeeRequestNavigations).HasForeignKey<HousingEmployeeRequest>(d => d.MasterRequestCode);
        }
    }
}
