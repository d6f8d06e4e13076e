/*
 * Sets ResearchProfileTypeCode as the primary key of Academic_ResearchProfileType; no
 * relationships or column rules are configured alongside it.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ResearchProfileTypeConfig : IEntityTypeConfiguration<Academic_ResearchProfileType>
    {
        public void Configure(EntityTypeBuilder<Academic_ResearchProfileType> builder)
        {
            builder.HasKey(e => e.ResearchProfileTypeCode);
        }
    }
}
