/*
 * Gives Budget a composite key of SectionCode and PositionCode, so each section and position pair
 * has only one budget row.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BudgetConfig : IEntityTypeConfiguration<Budget>
    {
        public void Configure(EntityTypeBuilder<Budget> builder)
        {
            builder.HasKey(e => new { e.SectionCode, e.PositionCode });
        }
    }
}
