/*
 * Makes BonusTypeCode the primary key of BonusType, which is the principal side of the bonus type
 * penalty relationship.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BonusTypeConfig : IEntityTypeConfiguration<BonusType>
    {
        public void Configure(EntityTypeBuilder<BonusType> builder)
        {
            builder.HasKey(e => e.BonusTypeCode);
        }
    }
}
