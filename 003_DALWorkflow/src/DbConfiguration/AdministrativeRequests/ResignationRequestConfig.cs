/*
 * Keys ResignationRequest on ResignationRequestCode, defaults HRApproval in the database and links
 * each request many-to-one to an employee, a creator, department and HR approval statuses, a
 * resignation reason and a track.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ResignationRequestConfig : IEntityTypeConfiguration<ResignationRequest>
    {
        public void Configure(EntityTypeBuilder<ResignationRequest> builder)
        {
            builder.HasKey(e => e.ResignationRequestCode);
            // When HRApproval is left at its default on insert, the database stores 0, which must
            // match an existing status code to satisfy the HR approval foreign key below.
            builder.Property(e => e.HRApproval).HasDefaultValue((byte)0);
            builder.HasOne(d => d.EmployeesCodeNavigation).WithMany().HasForeignKey(d => d.EmployeeCode);
            builder.HasOne(d => d.CreatorUserNavigation).WithMany().HasForeignKey(d => d.CreatedBy);
            builder.HasOne(d => d.DepartmentApprovalStatusNavigation).WithMany().HasForeignKey(d => d.DepartmentApproval);
            builder.HasOne(d => d.HRApprovalStatusNavigation).WithMany().HasForeignKey(d => d.HRApproval);
            builder.HasOne(d => d.ResignationReasonCodeNavigation).WithMany().HasForeignKey(d => d.ResignationReasonCode);
            builder.HasOne(d => d.TrackCodeNavigation).WithMany().HasForeignKey(d => d.TrackCode);
        }
    }
}
