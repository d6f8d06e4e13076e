/*
 * Sets the EF Core primary key of Academic_AgencyNature, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_AgencyNatureConfig : IEntityTypeConfiguration<Academic_AgencyNature>
    {
        public void Configure(EntityTypeBuilder<Academic_AgencyNature> builder)
        {
            // EF's Id naming convention would not pick AgencyNatureCode as the key.
            builder.HasKey(e => e.AgencyNatureCode);
        }
    }
}
