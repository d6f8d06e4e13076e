/*
 * Maps WfOtherEmployeeTrack to WF_OtherEmployeeTrack keyed by OtherEmployeeTrackId, and links each
 * row to one track.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfOtherEmployeeTrackConfig : IEntityTypeConfiguration<WfOtherEmployeeTrack>
    {
        public void Configure(EntityTypeBuilder<WfOtherEmployeeTrack> builder)
        {
            builder.HasKey(e => e.OtherEmployeeTrackId);

            builder.ToTable("WF_OtherEmployeeTrack");

            // TrackId is the foreign key, and the track gets no collection of these rows.
            builder.HasOne(d => d.Track)
                .WithMany()
                .HasForeignKey(d => d.TrackId);
        }
    }
}
