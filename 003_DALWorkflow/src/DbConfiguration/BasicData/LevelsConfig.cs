/*
 * Keys Levels on LevelCode, which is the single configuration this class applies.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LevelsConfig : IEntityTypeConfiguration<Levels>
    {
        public void Configure(EntityTypeBuilder<Levels> builder)
        {
            builder.HasKey(e => e.LevelCode);
        }
    }
}
