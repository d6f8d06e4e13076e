/*
 * Entity Framework Core mapping for PenaltyCategories that uses PenaltyCategoryCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PenaltyCategoriesConfig : IEntityTypeConfiguration<PenaltyCategories>
    {
        public void Configure(EntityTypeBuilder<PenaltyCategories> builder)
        {
            builder.HasKey(e => e.PenaltyCategoryCode);
        }
    }
}
