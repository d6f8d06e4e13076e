/*
 * Keys PenaltyRequest on PenaltyRequestCode, gives HRApproval a database default and links the
 * request many-to-one to an employee, its creator, two approval statuses, a penalty and a track.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PenaltyRequestConfig : IEntityTypeConfiguration<PenaltyRequest>
    {
        public void Configure(EntityTypeBuilder<PenaltyRequest> builder)
        {
            builder.HasKey(e => e.PenaltyRequestCode);
            // A new row saved without an HRApproval value gets 0 from the database; since
            // HRApproval is also a foreign key, a status with that code must exist.
            builder.Property(e => e.HRApproval).HasDefaultValue((byte)0);
            builder.HasOne(d => d.EmployeesCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeCode);
            builder.HasOne(d => d.CreatorUserNavigation).WithMany().HasForeignKey(d => d.CreatedBy);
            builder.HasOne(d => d.DepartmentApprovalStatusNavigation).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.HRApprovalStatusNavigation).WithMany().HasForeignKey(d => d.HRApproval);
            builder.HasOne(d => d.PenaltiesListNavigation).WithMany().HasForeignKey(d => d.PenaltyCode);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
        }
    }
}
