/*
 * Links a fingerprint request one-way to its employee, its creator, a request status via
 * DepartmentApproval, its track and a fingerprint type. No key is declared in this class.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FingerPrintRequestConfig : IEntityTypeConfiguration<FingerPrintRequest>
    {
        public void Configure(EntityTypeBuilder<FingerPrintRequest> builder)
        {
            // EmployeeCodeNavigation uses EmployeeId as its foreign key, not an EmployeeCode
            // property.
            builder.HasOne(d => d.EmployeeCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeId);
            builder.HasOne(d => d.CreatedByNavigation).WithMany().HasForeignKey(d => d.RecordAddBy);
            builder.HasOne(d => d.WfRequestStatus).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
            builder.HasOne(d => d.FingerPrintTypeCodeNavigation).WithMany().HasForeignKey(d => d.FingerPrintTypeCode);
        }
    }
}
