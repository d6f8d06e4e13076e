/*
 * Keys compensation allowance types by CompensationAllowanceTypeCode and links each one, through
 * FactorTypeCode, to a factor type. The factor type keeps no collection back.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class CompensationAllowanceTypeConfig : IEntityTypeConfiguration<CompensationAllowanceType>
    {
        public void Configure(EntityTypeBuilder<CompensationAllowanceType> builder)
        {
            builder.HasKey(e => e.CompensationAllowanceTypeCode);

            builder.HasOne(d => d.FactorTypeCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.FactorTypeCode);
        }
    }
}
