/*
 * Entity Framework Core mapping for ScholarshipType that uses ScholarshipTypeCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ScholarshipTypeConfig : IEntityTypeConfiguration<ScholarshipType>
    {
        public void Configure(EntityTypeBuilder<ScholarshipType> builder)
        {
            builder.HasKey(e => e.ScholarshipTypeCode);
        }
    }
}
