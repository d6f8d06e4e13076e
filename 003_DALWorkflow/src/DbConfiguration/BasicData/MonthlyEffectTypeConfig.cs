/*
 * Makes MonthlyEffectTypeCode the primary key of MonthlyEffectType; this class configures nothing
 * else about the entity.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MonthlyEffectTypeConfig : IEntityTypeConfiguration<MonthlyEffectType>
    {
        public void Configure(EntityTypeBuilder<MonthlyEffectType> builder)
        {
            builder.HasKey(e => e.MonthlyEffectTypeCode);
        }
    }
}
