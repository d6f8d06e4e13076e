/*
 * Maps WfClientMasterRequestsFile to WF_ClientMasterRequestsFiles keyed by MasterRequestFileCode,
 * with many files per client master request.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfClientMasterRequestsFileConfig : IEntityTypeConfiguration<WfClientMasterRequestsFile>
    {
        public void Configure(EntityTypeBuilder<WfClientMasterRequestsFile> builder)
        {
            builder.HasKey(e => e.MasterRequestFileCode);

            builder.ToTable("WF_ClientMasterRequestsFiles");

            // Both sides are navigable: the file through MasterRequestCodeNavigation and the
            // request through WfClientMasterRequestsFiles.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithMany(p => p.WfClientMasterRequestsFiles)
                .HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
