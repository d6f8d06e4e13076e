/*
 * Maps WfEmployeeTrack to WF_EmployeeTrack keyed by EmployeeTrackId, and links each row to one
 * track.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfEmployeeTrackConfig : IEntityTypeConfiguration<WfEmployeeTrack>
    {
        public void Configure(EntityTypeBuilder<WfEmployeeTrack> builder)
        {
            builder.HasKey(e => e.EmployeeTrackId);

            builder.ToTable("WF_EmployeeTrack");

            // TrackId is the foreign key, and the track side has no collection of these rows.
            builder.HasOne(d => d.Track)
                .WithMany()
                .HasForeignKey(d => d.TrackId);
        }
    }
}
