/*
 * Maps workflow tracks to WF_Track. Each track belongs to one request type and carries a required
 * name and English name.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
	public class WfTrackConfig : IEntityTypeConfiguration<WfTrack>
	{
		public void Configure(EntityTypeBuilder<WfTrack> builder)
		{
			builder.HasKey(e => e.TrackId);

			builder.ToTable("WF_Track");

			// Both names are non-nullable and capped at 100 characters in the schema.
			builder.Property(e => e.TrackName)
				.IsRequired()
				.HasMaxLength(100);

			builder.Property(e => e.TrackNameEn)
				.IsRequired()
				.HasMaxLength(100);

			// Deleting a request type does not cascade. EF Core only nulls RequestTypeId on
			// tracked tracks.
			builder.HasOne(d => d.RequestType)
				.WithMany(p => p.WfTracks)
				.HasForeignKey(d => d.RequestTypeId)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_Track_WF_RequestType");
		}
	}
}
