/*
 * Maps WF_NewHireRequestFile keyed by NewHireRequestFileCode, with many files per
 * WF_NewHireRequest through NewHireRequestCode.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewHireRequestFileConfig : IEntityTypeConfiguration<WF_NewHireRequestFile>
    {
        public void Configure(EntityTypeBuilder<WF_NewHireRequestFile> builder)
        {
            builder.HasKey(e => e.NewHireRequestFileCode);

            // Files have no navigation back; the request reaches them through
            // WfNewHireRequestFiles.
            builder.HasOne<WF_NewHireRequest>()
                .WithMany(p => p.WfNewHireRequestFiles)
                .HasForeignKey(d => d.NewHireRequestCode);
        }
    }
}
