/*
 * Maps WF_NewJobRequestCondition with its own key, and ties each condition row to one
 * WF_NewJobRequest and one condition lookup.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewJobRequestConditionConfig : IEntityTypeConfiguration<WF_NewJobRequestCondition>
    {
        public void Configure(EntityTypeBuilder<WF_NewJobRequestCondition> builder)
        {
            builder.HasKey(e => e.NewJobRequestConditionCode);

            // The foreign key is MasterRequestCode because WF_NewJobRequest is keyed by the master
            // request code.
            builder.HasOne<WF_NewJobRequest>()
                .WithMany(p => p.NewJobRequestConditionNavigations)
                .HasForeignKey(d => d.MasterRequestCode);

            // ConditionCode resolves the condition lookup, and the lookup keeps no collection
            // back.
            builder.HasOne(d => d.ConditionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.ConditionCode);
        }
    }
}
