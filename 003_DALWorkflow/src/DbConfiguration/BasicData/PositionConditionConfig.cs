/*
 * Entity Framework Core mapping for PositionCondition, keyed by PositionConditionCode, with
 * ConditionCode as a foreign key to the entity behind ConditionCodeNavgation.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PositionConditionConfig : IEntityTypeConfiguration<PositionCondition>
    {
        public void Configure(EntityTypeBuilder<PositionCondition> builder)
        {
            builder.HasKey(e => e.PositionConditionCode);

            // WithMany() has no lambda, so the referenced entity has no collection pointing back
            // to these rows.
            builder.HasOne(d => d.ConditionCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.ConditionCode);
        }
    }
}
