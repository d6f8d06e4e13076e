/*
 * Sets the EF Core primary key of Academic_AwardType through WorkflowContext's assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_AwardTypeConfig : IEntityTypeConfiguration<Academic_AwardType>
    {
        public void Configure(EntityTypeBuilder<Academic_AwardType> builder)
        {
            // EF's Id naming convention would not pick AwardTypeCode as the key.
            builder.HasKey(e => e.AwardTypeCode);
        }
    }
}
