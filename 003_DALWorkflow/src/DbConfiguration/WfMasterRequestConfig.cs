/*
 * Maps WfMasterRequest to WF_MasterRequests keyed by MasterRequestCode. It sets up seven
 * many-to-one links: request type, employee, track, creator, status, cost center and parent
 * request. Every link uses WithMany() with no argument, so none of the referenced entities gets a
 * collection back.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfMasterRequestConfig : IEntityTypeConfiguration<WfMasterRequest>
    {
        public void Configure(EntityTypeBuilder<WfMasterRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.ToTable("WF_MasterRequests");

            builder.HasOne(d => d.RequestTypeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.RequestTypeCode);

            builder.HasOne(d => d.EmployeeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.EmployeeCode);

            builder.HasOne(d => d.TrackCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.TrackCode);

            // The creator is resolved through the CreatedBy column.
            builder.HasOne(d => d.CreatedByNavigation)
                .WithMany()
                .HasForeignKey(d => d.CreatedBy);

            // The status navigation uses DepartmentApproval as its foreign key, so that column
            // decides which WfRequestStatus row loads.
            builder.HasOne(d => d.WfRequestStatus)
                .WithMany()
                .HasForeignKey(d => d.DepartmentApproval);

            builder.HasOne(d => d.CostCenterNavigation)
                .WithMany()
                .HasForeignKey(d => d.CostCenter);

            // ParentRequestCode links this request to its parent row; children are not listed on
            // the parent.
            builder.HasOne(d => d.ParentRequestNavigation)
                .WithMany()
                .HasForeignKey(d => d.ParentRequestCode);
        }
    }
}
