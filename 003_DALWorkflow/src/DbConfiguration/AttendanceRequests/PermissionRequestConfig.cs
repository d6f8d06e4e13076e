/*
 * Maps a permission request to its employee, its adding and last-changing users, a request status
 * via DepartmentApproval, its track, the permission type and kind, the mission place, and the
 * record named by CancelRequestNumber.
 */
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PermissionRequestConfig : IEntityTypeConfiguration<PermissionRequest>
    {
        public void Configure(EntityTypeBuilder<PermissionRequest> builder)
        {
            builder.HasOne(d => d.EmployeeCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeId);
            builder.HasOne(d => d.CreatedByNavigation).WithMany().HasForeignKey(d => d.AddBy);
            builder.HasOne(d => d.ModifiedByNavigation).WithMany().HasForeignKey(d => d.LastChangeBy);
            builder.HasOne(d => d.WfRequestStatus).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
            // TimePermissionCode, not a property named after the navigation, is the foreign key
            // for the permission type.
            builder.HasOne(d => d.TimePermissionTypeCodeNavigation).WithMany().HasForeignKey(d => d.TimePermissionCode);
            // ComeLateOrOutEarly is the foreign key for the lookup behind
            // TimePermissionsKindNavigation.
            builder.HasOne(d => d.TimePermissionsKindNavigation).WithMany().HasForeignKey(d => d.ComeLateOrOutEarly);
            builder.HasOne(d => d.MissionPlaceCodeNavigation).WithMany().HasForeignKey(d => d.MissionPlaceCode);
            // CancelRequestNumber points at the record behind PermissionRequestCodeNavigation.
            // WithMany() is empty, so that record gets no collection of the requests pointing at
            // it.
            builder.HasOne(d => d.PermissionRequestCodeNavigation).WithMany().HasForeignKey(d => d.CancelRequestNumber);
        }
    }
}
