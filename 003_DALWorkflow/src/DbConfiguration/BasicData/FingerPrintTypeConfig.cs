/*
 * Keys FingerPrintType by FingerPrintTypeCode; this is the only mapping rule this class sets for
 * the entity.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FingerPrintTypeConfig : IEntityTypeConfiguration<FingerPrintType>
    {
        public void Configure(EntityTypeBuilder<FingerPrintType> builder)
        {
            builder.HasKey(e => e.FingerPrintTypeCode);
        }
    }
}
