/*
 * Keys change-day-off requests by ChangeDayoffRequestId and links them one-way to the employee, a
 * request status via DepartmentApproval, and the track.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Wf_ChangeDayoffRequestConfig : IEntityTypeConfiguration<Wf_ChangeDayoffRequest>
    {
        public void Configure(EntityTypeBuilder<Wf_ChangeDayoffRequest> builder)
        {
            builder.HasKey(e => e.ChangeDayoffRequestId);
            // The table name is set explicitly, so it does not follow the class name's Wf_ casing
            // or any DbSet name.
            builder.ToTable("WF_ChangeDayoffRequest");
            builder.HasOne(d => d.Employees).WithMany().HasForeignKey(d => d.EmployeeId);
            builder.HasOne(d => d.WF_RequestStatus).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
        }
    }
}
