/*
 * Maps WF_Keeping with KeepingCode as its key, and hangs many keepings off one WF_NewHireRequest.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_KeepingConfig : IEntityTypeConfiguration<WF_Keeping>
    {
        public void Configure(EntityTypeBuilder<WF_Keeping> builder)
        {
            builder.HasKey(e => e.KeepingCode);

            // Only the request side is navigable, through WfKeepings; WF_Keeping holds just
            // NewHireRequestCode.
            builder.HasOne<WF_NewHireRequest>()
                .WithMany(p => p.WfKeepings)
                .HasForeignKey(d => d.NewHireRequestCode);
        }
    }
}
