/*
 * Maps WF_NewHireRequestCondition with its own key, and attaches many conditions to one
 * WF_NewHireRequest through NewHireRequestCode.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewHireRequestConditionConfig : IEntityTypeConfiguration<WF_NewHireRequestCondition>
    {
        public void Configure(EntityTypeBuilder<WF_NewHireRequestCondition> builder)
        {
            builder.HasKey(e => e.NewHireRequestConditionCode);

            // The condition has no navigation to its request; only the request's
            // WfNewHireRequestConditions collection exists.
            builder.HasOne<WF_NewHireRequest>()
                .WithMany(p => p.WfNewHireRequestConditions)
                .HasForeignKey(d => d.NewHireRequestCode);
        }
    }
}
