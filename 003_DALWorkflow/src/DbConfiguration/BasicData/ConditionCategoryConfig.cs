/*
 * Sets ConditionCategoryCode as the primary key of ConditionCategory; this class adds no
 * relationships or column settings.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ConditionCategoryConfig : IEntityTypeConfiguration<ConditionCategory>
    {
        public void Configure(EntityTypeBuilder<ConditionCategory> builder)
        {
            builder.HasKey(e => e.ConditionCategoryCode);
        }
    }
}
