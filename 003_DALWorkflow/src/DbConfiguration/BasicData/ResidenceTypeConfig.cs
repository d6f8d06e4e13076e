/*
 * Entity Framework Core mapping for ResidenceType that uses ResidenceTypeCode as the primary key,
 * leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ResidenceTypeConfig : IEntityTypeConfiguration<ResidenceType>
    {
        public void Configure(EntityTypeBuilder<ResidenceType> builder)
        {
            builder.HasKey(e => e.ResidenceTypeCode);
        }
    }
}
