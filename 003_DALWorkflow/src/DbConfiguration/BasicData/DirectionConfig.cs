/*
 * Declares DirectionCode as the primary key of Direction; this class sets no other mapping detail.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class DirectionConfig : IEntityTypeConfiguration<Direction>
    {
        public void Configure(EntityTypeBuilder<Direction> builder)
        {
            builder.HasKey(e => e.DirectionCode);
        }
    }
}
