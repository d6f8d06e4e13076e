/*
 * Sets KeepingTypeCode as the primary key of WF_KeepingTypes. No relationships or table name are
 * configured, so EF Core conventions decide the rest.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_KeepingTypesConfig : IEntityTypeConfiguration<WF_KeepingTypes>
    {
        public void Configure(EntityTypeBuilder<WF_KeepingTypes> builder)
        {
            builder.HasKey(e => e.KeepingTypeCode);
        }
    }
}
