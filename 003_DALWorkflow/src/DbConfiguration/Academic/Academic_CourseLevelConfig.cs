/*
 * Sets the EF Core primary key of Academic_CourseLevel through WorkflowContext's assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CourseLevelConfig : IEntityTypeConfiguration<Academic_CourseLevel>
    {
        public void Configure(EntityTypeBuilder<Academic_CourseLevel> builder)
        {
            // EF's Id naming convention would not pick CourseLevelCode as the key.
            builder.HasKey(e => e.CourseLevelCode);
        }
    }
}
