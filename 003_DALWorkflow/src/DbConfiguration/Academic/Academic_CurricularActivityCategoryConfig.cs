/*
 * Sets the EF Core primary key of Academic_CurricularActivityCategory, applied by
 * WorkflowContext's assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CurricularActivityCategoryConfig : IEntityTypeConfiguration<Academic_CurricularActivityCategory>
    {
        public void Configure(EntityTypeBuilder<Academic_CurricularActivityCategory> builder)
        {
            // EF's Id naming convention would not pick CurricularActivityCategoryCode as the key.
            builder.HasKey(e => e.CurricularActivityCategoryCode);
        }
    }
}
