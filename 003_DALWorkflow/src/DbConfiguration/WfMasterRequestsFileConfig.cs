/*
 * Maps WfMasterRequestsFile to WF_MasterRequestsFiles keyed by MasterRequestFileCode, with many
 * files per master request.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfMasterRequestsFileConfig : IEntityTypeConfiguration<WfMasterRequestsFile>
    {
        public void Configure(EntityTypeBuilder<WfMasterRequestsFile> builder)
        {
            builder.HasKey(e => e.MasterRequestFileCode);

            builder.ToTable("WF_MasterRequestsFiles");

            // Both sides are navigable: the file through MasterRequestCodeNavigation and the
            // request through WfMasterRequestsFiles.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithMany(p => p.WfMasterRequestsFiles)
                .HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
