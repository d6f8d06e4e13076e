/*
 * Keys Academic_ProfDevCommunityServiceStatus on ProfDevCommunityServiceStatusCode, so each status
 * code appears once in its table; no relationships are configured here.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ProfDevCommunityServiceStatusConfig : IEntityTypeConfiguration<Academic_ProfDevCommunityServiceStatus>
    {
        public void Configure(EntityTypeBuilder<Academic_ProfDevCommunityServiceStatus> builder)
        {
            builder.HasKey(e => e.ProfDevCommunityServiceStatusCode);
        }
    }
}
