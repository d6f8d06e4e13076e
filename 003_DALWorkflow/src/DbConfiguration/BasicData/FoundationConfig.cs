/*
 * Foundation is keyed by FoundationCode; this configuration class sets no relationships or column
 * settings.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FoundationConfig : IEntityTypeConfiguration<Foundation>
    {
        public void Configure(EntityTypeBuilder<Foundation> builder)
        {
            builder.HasKey(e => e.FoundationCode);
        }
    }
}
