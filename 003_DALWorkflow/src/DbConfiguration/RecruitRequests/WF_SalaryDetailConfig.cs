/*
 * Maps WF_SalaryDetail keyed by SalaryDetailCode, with many salary details per WF_NewHireRequest.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_SalaryDetailConfig : IEntityTypeConfiguration<WF_SalaryDetail>
    {
        public void Configure(EntityTypeBuilder<WF_SalaryDetail> builder)
        {
            builder.HasKey(e => e.SalaryDetailCode);

            // Only WfSalaryDetails on the request is navigable; the detail holds
            // NewHireRequestCode alone.
            builder.HasOne<WF_NewHireRequest>()
                .WithMany(p => p.WfSalaryDetails)
                .HasForeignKey(d => d.NewHireRequestCode);
        }
    }
}
