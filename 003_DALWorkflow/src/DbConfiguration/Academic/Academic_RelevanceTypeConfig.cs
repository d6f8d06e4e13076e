/*
 * Keys Academic_RelevanceType on RelevanceTypeCode, so a second row with the same code cannot be
 * tracked or saved.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_RelevanceTypeConfig : IEntityTypeConfiguration<Academic_RelevanceType>
    {
        public void Configure(EntityTypeBuilder<Academic_RelevanceType> builder)
        {
            builder.HasKey(e => e.RelevanceTypeCode);
        }
    }
}
