/*
 * Makes ChangeSectionDepartRequest a one-to-one dependent of its master request: MasterRequestCode
 * is its primary key and foreign key, and both sides expose navigations,
 * MasterRequestCodeNavigation and ChangeSectionDepartRequest.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ChangeSectionDepartRequestConfig : IEntityTypeConfiguration<ChangeSectionDepartRequest>
    {
        public void Configure(EntityTypeBuilder<ChangeSectionDepartRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.ChangeSectionDepartRequest).HasForeignKey<ChangeSectionDepartRequest>(d => d.MasterRequestCode);
        }
    }
}
