/*
 * Maps WF_NewHireRequest keyed by NewHireRequestCode. It links each request to its track, the
 * department and HR approval entries, and the users in CreatedBy and ModifiedBy.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewHireRequestConfig : IEntityTypeConfiguration<WF_NewHireRequest>
    {
        public void Configure(EntityTypeBuilder<WF_NewHireRequest> builder)
        {
            // The keeping, condition, file, signature and salary detail configurations all hang
            // collections off this key.
            builder.HasKey(e => e.NewHireRequestCode);

            builder.HasOne(d => d.TrackCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.TrackCode);

            builder.HasOne(d => d.DepartmentApprovalNavigation)
                .WithMany()
                .HasForeignKey(d => d.DepartmentApproval);

            builder.HasOne(d => d.HrapprovalNavigation)
                .WithMany()
                .HasForeignKey(d => d.Hrapproval);

            // CreatedBy and ModifiedBy are separate foreign keys, so the creating and modifying
            // users can differ.
            builder.HasOne(d => d.CreatedByNavigation)
                .WithMany()
                .HasForeignKey(d => d.CreatedBy);

            builder.HasOne(d => d.ModifiedByNavigation)
                .WithMany()
                .HasForeignKey(d => d.ModifiedBy);
        }
    }
}
