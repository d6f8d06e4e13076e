/*
 * Maps the link rows between request types and sub-contract groups onto
 * WF_RequestTypeSubContractGroups, with each row keyed by its own id.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
	public class WfRequestTypeSubContractGroupConfig : IEntityTypeConfiguration<WfRequestTypeSubContractGroup>
	{
		public void Configure(EntityTypeBuilder<WfRequestTypeSubContractGroup> builder)
		{
			builder.HasKey(e => e.RequestTypeSubContractGroupId);

			builder.ToTable("WF_RequestTypeSubContractGroups");

			// Each row points to one sub-contract group, which lists its rows in
			// WfRequestTypeSubContractGroups. Deleting a group does not cascade to these rows.
			builder.HasOne(d => d.SubContractGroupCodeNavigation)
				.WithMany(p => p.WfRequestTypeSubContractGroups)
				.HasForeignKey(d => d.SubContractGroupCode)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_RequestTypeSubContractGroups_SubContractGroups");
		}
	}
}
