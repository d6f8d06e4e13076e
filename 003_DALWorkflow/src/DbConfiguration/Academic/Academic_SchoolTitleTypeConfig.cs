/*
 * Declares SchoolTitleTypeCode the primary key of Academic_SchoolTitleType, the unique value by
 * which each row is found and updated.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_SchoolTitleTypeConfig : IEntityTypeConfiguration<Academic_SchoolTitleType>
    {
        public void Configure(EntityTypeBuilder<Academic_SchoolTitleType> builder)
        {
            builder.HasKey(e => e.SchoolTitleTypeCode);
        }
    }
}
