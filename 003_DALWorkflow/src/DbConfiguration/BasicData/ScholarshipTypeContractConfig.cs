/*
 * Entity Framework Core mapping for ScholarshipTypeContract: each row is identified by its
 * ScholarshipTypeCode and ContractCode pair and belongs to one ScholarshipType.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ScholarshipTypeContractConfig : IEntityTypeConfiguration<ScholarshipTypeContract>
    {
        public void Configure(EntityTypeBuilder<ScholarshipTypeContract> builder)
        {
            builder.HasKey(e => new { e.ScholarshipTypeCode, e.ContractCode });

            // The generic HasOne without a lambda gives the child no reference navigation;
            // ScholarshipTypeContractNavigation on the parent is the only way to reach these rows.
            builder.HasOne<ScholarshipType>()
                .WithMany(p => p.ScholarshipTypeContractNavigation)
                .HasForeignKey(d => d.ScholarshipTypeCode);
        }
    }
}
