/*
 * Sets ProfDevCommunityServiceTypeCode as the primary key of Academic_ProfDevCommunityServiceType,
 * making the code the unique, required identifier of every row.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ProfDevCommunityServiceTypeConfig : IEntityTypeConfiguration<Academic_ProfDevCommunityServiceType>
    {
        public void Configure(EntityTypeBuilder<Academic_ProfDevCommunityServiceType> builder)
        {
            builder.HasKey(e => e.ProfDevCommunityServiceTypeCode);
        }
    }
}
