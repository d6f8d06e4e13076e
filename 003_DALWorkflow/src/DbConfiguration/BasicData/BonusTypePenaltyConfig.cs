/*
 * Keys bonus type penalties on BonusTypeCode plus PenaltyCategoryCode, so each bonus type can list
 * a penalty category only once.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BonusTypePenaltyConfig : IEntityTypeConfiguration<BonusTypePenalty>
    {
        public void Configure(EntityTypeBuilder<BonusTypePenalty> builder)
        {
            builder.HasKey(e => new { e.BonusTypeCode, e.PenaltyCategoryCode });

            // The penalty side has no navigation; BonusTypeCode is both part of the key and the
            // foreign key into BonusType.
            builder.HasOne<BonusType>()
                .WithMany(p => p.BonusTypePenaltyNavigations)
                .HasForeignKey(d => d.BonusTypeCode);
        }
    }
}
