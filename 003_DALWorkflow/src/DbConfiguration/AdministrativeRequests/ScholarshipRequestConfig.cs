/*
 * Makes a scholarship request a one-to-one extension of a master request and links it one-way to
 * scholarship type, school title and program title lookups.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ScholarshipRequestConfig : IEntityTypeConfiguration<ScholarshipRequest>
    {
        public void Configure(EntityTypeBuilder<ScholarshipRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // MasterRequestCode is both the key and the foreign key, so each master request has at
            // most one scholarship row, and that row needs an existing master.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithOne(p => p.ScholarshipRequest).HasForeignKey<ScholarshipRequest>(d => d.MasterRequestCode);
            builder.HasOne(d => d.ScholarshipTypeCodeNavigation).WithMany().HasForeignKey(d => d.ScholarshipTypeCode);
            builder.HasOne(d => d.SchoolTitleTypeCodeNavigation).WithMany().HasForeignKey(d => d.SchoolTitleTypeCode);
            builder.HasOne(d => d.ProgramTitleTypeCodeNavigation).WithMany().HasForeignKey(d => d.ProgramTitleTypeCode);
        }
    }
}
