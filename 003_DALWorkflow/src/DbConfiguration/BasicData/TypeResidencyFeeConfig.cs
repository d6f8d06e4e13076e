/*
 * Entity Framework Core mapping for TypeResidencyFee that uses TypeResidencyFeeCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TypeResidencyFeeConfig : IEntityTypeConfiguration<TypeResidencyFee>
    {
        public void Configure(EntityTypeBuilder<TypeResidencyFee> builder)
        {
            builder.HasKey(e => e.TypeResidencyFeeCode);
        }
    }
}
