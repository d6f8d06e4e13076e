/*
 * Entity Framework Core mapping for ShiftType that sets ShiftCode as its primary key and leaves
 * everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ShiftTypeConfig : IEntityTypeConfiguration<ShiftType>
    {
        public void Configure(EntityTypeBuilder<ShiftType> builder)
        {
            builder.HasKey(e => e.ShiftCode);
        }
    }
}
