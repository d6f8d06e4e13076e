/*
 * Entity Framework Core mapping for RecommendationType, keyed by RecommendationTypeCode and stored
 * in the WF_RecommendationTypes table.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class RecommendationTypeConfig : IEntityTypeConfiguration<RecommendationType>
    {
        public void Configure(EntityTypeBuilder<RecommendationType> builder)
        {
            builder.HasKey(e => e.RecommendationTypeCode);
            builder.ToTable("WF_RecommendationTypes");
            // Audit is an owned type, so its properties are stored as columns of this same table.
            builder.OwnsOne(e => e.Audit);
        }
    }
}
