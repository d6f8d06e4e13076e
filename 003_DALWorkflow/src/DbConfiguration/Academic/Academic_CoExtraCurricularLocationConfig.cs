/*
 * Sets the EF Core primary key of Academic_CoExtraCurricularLocation, applied by WorkflowContext's
 * assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CoExtraCurricularLocationConfig : IEntityTypeConfiguration<Academic_CoExtraCurricularLocation>
    {
        public void Configure(EntityTypeBuilder<Academic_CoExtraCurricularLocation> builder)
        {
            // EF's Id naming convention would not pick CoExtraCurricularLocationCode as the key.
            builder.HasKey(e => e.CoExtraCurricularLocationCode);
        }
    }
}
