/*
 * Entity Framework Core mapping for Rec_JobType that sets JobTypeCode as the primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Rec_JobTypeConfig : IEntityTypeConfiguration<Rec_JobType>
    {
        public void Configure(EntityTypeBuilder<Rec_JobType> builder)
        {
            builder.HasKey(e => e.JobTypeCode);
        }
    }
}
