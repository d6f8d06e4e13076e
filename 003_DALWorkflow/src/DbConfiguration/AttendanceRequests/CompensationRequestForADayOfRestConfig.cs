/*
 * Wires a day-of-rest compensation request one-way to its employee, its creator, a request status,
 * its track and a compensation allowance type. The key is left to conventions.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class CompensationRequestForADayOfRestConfig : IEntityTypeConfiguration<CompensationRequestForADayOfRest>
    {
        public void Configure(EntityTypeBuilder<CompensationRequestForADayOfRest> builder)
        {
            builder.HasOne(d => d.EmployeeCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeCode);
            // CreatedByNavigation uses RecordAddBy as its foreign key, not a CreatedBy property.
            builder.HasOne(d => d.CreatedByNavigation).WithMany().HasForeignKey(d => d.RecordAddBy);
            // DepartmentApproval is the foreign key behind the WfRequestStatus navigation.
            builder.HasOne(d => d.WfRequestStatus).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
            builder.HasOne(d => d.CompensationAllowanceTypeCodeNavigation).WithMany().HasForeignKey(d => d.CompensationAllowanceTypeCode);
        }
    }
}
