/*
 * Entity Framework Core mapping for RelativeType that sets RelativeTypeCode as the primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class RelativeTypeConfig : IEntityTypeConfiguration<RelativeType>
    {
        public void Configure(EntityTypeBuilder<RelativeType> builder)
        {
            builder.HasKey(e => e.RelativeTypeCode);
        }
    }
}
