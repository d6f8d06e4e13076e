/*
 * Declares HRStatusCode as the primary key of HRStatus; this class leaves every other mapping
 * detail alone.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class HRStatusConfig : IEntityTypeConfiguration<HRStatus>
    {
        public void Configure(EntityTypeBuilder<HRStatus> builder)
        {
            builder.HasKey(e => e.HRStatusCode);
        }
    }
}
