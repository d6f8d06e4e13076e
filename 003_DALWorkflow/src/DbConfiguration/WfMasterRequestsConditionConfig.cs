/*
 * Maps WfMasterRequestsCondition to WF_MasterRequestsConditions keyed by
 * MasterRequestConditionCode. Each condition links to one master request and one position
 * condition.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfMasterRequestsConditionConfig : IEntityTypeConfiguration<WfMasterRequestsCondition>
    {
        public void Configure(EntityTypeBuilder<WfMasterRequestsCondition> builder)
        {
            builder.HasKey(e => e.MasterRequestConditionCode);

            builder.ToTable("WF_MasterRequestsConditions");

            // The request lists its conditions in WfMasterRequestsConditionNaviagtions.
            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithMany(p => p.WfMasterRequestsConditionNaviagtions)
                .HasForeignKey(d => d.MasterRequestCode);

            // PositionConditionCode is the foreign key, and the position condition has no
            // collection back.
            builder.HasOne(d => d.PositionConditionCodeNavigaton)
                .WithMany()
                .HasForeignKey(d => d.PositionConditionCode);
        }
    }
}
