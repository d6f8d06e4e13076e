/*
 * Maps WF_StaffReplacement with StaffReplacementCode as its key. Each row links to one
 * WF_NewEmployeesRequest and to an employee through EmployeeCode.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_StaffReplacementConfig : IEntityTypeConfiguration<WF_StaffReplacement>
    {
        public void Configure(EntityTypeBuilder<WF_StaffReplacement> builder)
        {
            builder.HasKey(e => e.StaffReplacementCode);

            // The request lists its replacements through StaffReplacementNavigation, while the
            // replacement has no navigation to its request.
            builder.HasOne<WF_NewEmployeesRequest>()
                .WithMany(p => p.StaffReplacementNavigation)
                .HasForeignKey(d => d.NewEmployeesRequestCode);

            builder.HasOne(d => d.EmployeesCodeNavigations)
                .WithMany()
                .HasForeignKey(d => d.EmployeeCode);
        }
    }
}
