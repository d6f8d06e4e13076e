/*
 * Declares the many-to-one links of OverTimeRequest: to an employee, to the users in RecordAddBy
 * and RecordLastChangeBy, to a department approval status, to an overtime type and to a track;
 * none has a collection back.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class OverTimeRequestConfig : IEntityTypeConfiguration<OverTimeRequest>
    {
        public void Configure(EntityTypeBuilder<OverTimeRequest> builder)
        {
            builder.HasOne(d => d.EmployeeCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeId);
            builder.HasOne(d => d.CreatedByNavigation).WithMany().HasForeignKey(d => d.RecordAddBy);
            builder.HasOne(d => d.ModifiedByNavigation).WithMany().HasForeignKey(d => d.RecordLastChangeBy);
            // DepartmentApproval is the foreign key behind the WfRequestStatus navigation, so its
            // value must match a key of that entity.
            builder.HasOne(d => d.WfRequestStatus).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.OvertimeTypeCodeNavigation).WithMany().HasForeignKey(d => d.OvertimeTypeCode);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
        }
    }
}
