/*
 * Entity Framework Core mapping for PartShift that sets PartShiftCode as its primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PartShiftConfig : IEntityTypeConfiguration<PartShift>
    {
        public void Configure(EntityTypeBuilder<PartShift> builder)
        {
            builder.HasKey(e => e.PartShiftCode);
        }
    }
}
