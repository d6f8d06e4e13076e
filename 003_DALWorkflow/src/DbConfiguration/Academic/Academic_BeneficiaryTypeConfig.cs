/*
 * Sets the EF Core primary key of Academic_BeneficiaryType, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_BeneficiaryTypeConfig : IEntityTypeConfiguration<Academic_BeneficiaryType>
    {
        public void Configure(EntityTypeBuilder<Academic_BeneficiaryType> builder)
        {
            // EF's Id naming convention would not pick BeneficiaryTypeCode as the key.
            builder.HasKey(e => e.BeneficiaryTypeCode);
        }
    }
}
