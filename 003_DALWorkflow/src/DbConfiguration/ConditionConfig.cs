/*
 * Entity Framework Core mapping for Condition in the Conditions table, keyed by ConditionCode and
 * linked to a condition category.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ConditionConfig : IEntityTypeConfiguration<Condition>
    {
        public void Configure(EntityTypeBuilder<Condition> builder)
        {
            builder.HasKey(e => e.ConditionCode);

            builder.ToTable("Conditions");

            // The foreign key property is ConditioncategoryCode, spelled with a lower-case c; the
            // category has no collection of conditions.
            builder.HasOne(d => d.ConditionCategoryCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.ConditioncategoryCode);
        }
    }
}
