/*
 * Maps WF_NewJobRequest keyed by MasterRequestCode and joins it one-to-one to the master request.
 * It also links each request to employee grade, general type and level lookups.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewJobRequestConfig : IEntityTypeConfiguration<WF_NewJobRequest>
    {
        public void Configure(EntityTypeBuilder<WF_NewJobRequest> builder)
        {
            // Using the master code as the key allows one new-job request per master request, and
            // conditions reference the request by that same code.
            builder.HasKey(e => e.MasterRequestCode);

            // The foreign key is declared on WF_NewJobRequest, so the master row must exist before
            // this one is inserted.
            builder.HasOne(d => d.MasterRequestsCodeNavigation)
                .WithOne(p => p.NewJobRequestNavigations)
                .HasForeignKey<WF_NewJobRequest>(d => d.MasterRequestCode);

            builder.HasOne(d => d.EmployeeGradeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.EmployeeGradeCode);

            builder.HasOne(d => d.GeneralTypeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.GeneralTypeCode);

            builder.HasOne(d => d.LevelCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.LevelCode);
        }
    }
}
