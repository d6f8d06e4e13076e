using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    /// <summary>
    /// Entity Framework Core mapping for LoanRequest that declares no key, so its key comes from EF
    /// Core conventions or attributes on the entity.
    /// </summary>
    public class LoanRequestConfig : IEntityTypeConfiguration<LoanRequest>
    {
        public void Configure(EntityTypeBuilder<LoanRequest> builder)
        {
            // EmployeeId and RecordAddBy are separate foreign keys, one for the borrowing employee
            // and one for the creator, so each needs its own relationship.
            builder.HasOne(d => d.EmployeeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.EmployeeId);

            builder.HasOne(d => d.CreatedByNavigation)
                .WithMany()
                .HasForeignKey(d => d.RecordAddBy);

            // DepartmentApproval is the foreign key to the status shown as WfRequestStatus.
            builder.HasOne(d => d.WfRequestStatus)
                .WithMany()
                .HasForeignKey(d => d.DepartmentApproval);
        }
    }
}
