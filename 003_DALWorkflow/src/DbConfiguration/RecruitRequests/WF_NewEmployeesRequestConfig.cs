/*
 * Maps WF_NewEmployeesRequest with NewEmployeesRequestCode as its key. It links five lookups:
 * position, track, creating user, and the department and HR approval statuses.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewEmployeesRequestConfig : IEntityTypeConfiguration<WF_NewEmployeesRequest>
    {
        public void Configure(EntityTypeBuilder<WF_NewEmployeesRequest> builder)
        {
            builder.HasKey(e => e.NewEmployeesRequestCode);

            builder.HasOne(d => d.PositionCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.PositionCode);

            builder.HasOne(d => d.TrackCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.TrackCode);

            // The creator link uses CreatedBy as its foreign key rather than a column named after
            // the navigation.
            builder.HasOne(d => d.CreatorUserCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.CreatedBy);

            // Department and HR approvals are separate foreign keys, so each can point at a
            // different status row.
            builder.HasOne(d => d.DepartmentApprovalStatusCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.DepartmentApproval);

            builder.HasOne(d => d.HRApprovalStatusCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.HRApproval);
        }
    }
}
