/*
 * Entity Framework Core mapping for MissionPlace, keyed by MissionPlaceCode and stored in the
 * MissionPlace table.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MissionPlaceConfig : IEntityTypeConfiguration<MissionPlace>
    {
        public void Configure(EntityTypeBuilder<MissionPlace> builder)
        {
            builder.HasKey(e => e.MissionPlaceCode);

            builder.ToTable("MissionPlace");
        }
    }
}
