/*
 * Entity Framework Core mapping for OvertimeType that sets OvertimeTypeCode as the primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class OvertimeTypeConfig : IEntityTypeConfiguration<OvertimeType>
    {
        public void Configure(EntityTypeBuilder<OvertimeType> builder)
        {
            builder.HasKey(e => e.OvertimeTypeCode);
        }
    }
}
