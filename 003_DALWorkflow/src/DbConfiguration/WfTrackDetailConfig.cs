/*
 * Maps track detail rows to WF_TrackDetail and links each one to a track, a security user and a
 * user type.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
	public class WfTrackDetailConfig : IEntityTypeConfiguration<WfTrackDetail>
	{
		public void Configure(EntityTypeBuilder<WfTrackDetail> builder)
		{
			builder.HasKey(e => e.TrackDetailId);

			builder.ToTable("WF_TrackDetail");

			builder.HasOne(d => d.Track)
				.WithMany(p => p.WfTrackDetails)
				.HasForeignKey(d => d.TrackId)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_TrackDetail_WF_Track");

			// Unlike the track and user type links, this link sets no delete behavior. EF Core's
			// convention decides it from whether UserId is nullable.
			builder.HasOne(d => d.User)
				.WithMany(p => p.WfTrackDetails)
				.HasForeignKey(d => d.UserId)
				.HasConstraintName("FK_WF_TrackDetail_SecurityUser");

			// Deleting a user type leaves the details in place; EF Core only clears UserTypeId on
			// tracked rows.
			builder.HasOne(d => d.UserType)
				.WithMany(p => p.WfTrackDetails)
				.HasForeignKey(d => d.UserTypeId)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_TrackDetail_WF_UserType");
		}
	}
}
