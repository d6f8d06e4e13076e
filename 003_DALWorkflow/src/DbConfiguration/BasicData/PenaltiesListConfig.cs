/*
 * Entity Framework Core mapping for PenaltiesList that uses PenaltyCode as the primary key,
 * leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PenaltiesListConfig : IEntityTypeConfiguration<PenaltiesList>
    {
        public void Configure(EntityTypeBuilder<PenaltiesList> builder)
        {
            builder.HasKey(e => e.PenaltyCode);
        }
    }
}
