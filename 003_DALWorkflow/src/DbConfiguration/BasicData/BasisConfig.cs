/*
 * Basis rows are keyed by BandCode, which is the only setting this configuration class makes.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class BasisConfig : IEntityTypeConfiguration<Basis>
    {
        public void Configure(EntityTypeBuilder<Basis> builder)
        {
            builder.HasKey(e => e.BandCode);
        }
    }
}
