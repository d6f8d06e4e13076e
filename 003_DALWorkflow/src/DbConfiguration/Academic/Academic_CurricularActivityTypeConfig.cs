/*
 * Sets the EF Core primary key of Academic_CurricularActivityType, applied by WorkflowContext's
 * assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CurricularActivityTypeConfig : IEntityTypeConfiguration<Academic_CurricularActivityType>
    {
        public void Configure(EntityTypeBuilder<Academic_CurricularActivityType> builder)
        {
            // EF's Id naming convention would not pick CurricularActivityTypeCode as the key.
            builder.HasKey(e => e.CurricularActivityTypeCode);
        }
    }
}
