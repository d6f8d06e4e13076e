/*
 * Configures NewSectionDepartRequest as a one-to-one dependent of its master request;
 * MasterRequestCode is both key and foreign key, so one master request has at most one such row,
 * exposed as NewSectionDepartRequest.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class NewSectionDepartRequestConfig : IEntityTypeConfiguration<NewSectionDepartRequest>
    {
        public void Configure(EntityTypeBuilder<NewSectionDepartRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.NewSectionDepartRequest).HasForeignKey<NewSectionDepartRequest>(d => d.MasterRequestCode);
        }
    }
}
