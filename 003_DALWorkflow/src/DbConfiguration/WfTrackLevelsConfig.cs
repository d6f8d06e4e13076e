/*
 * Maps track levels to WF_TrackLevels, and ties each level to a track through TrackId.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
	public class WfTrackLevelsConfig : IEntityTypeConfiguration<WfTrackLevel>
	{
		public void Configure(EntityTypeBuilder<WfTrackLevel> builder)
		{
			builder.HasKey(e => e.TrackLevelId);

			builder.ToTable("WF_TrackLevels");

			// The navigation to the track is named WF_Track. Deleting a track does not cascade to
			// its levels.
			builder.HasOne(d => d.WF_Track)
				.WithMany(p => p.WfTrackLevels)
				.HasForeignKey(d => d.TrackId)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_TrackLevels_WF_Track");
		}
	}
}
