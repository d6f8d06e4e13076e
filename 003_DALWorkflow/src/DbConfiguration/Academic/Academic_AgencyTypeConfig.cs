/*
 * Sets the EF Core primary key of Academic_AgencyType through WorkflowContext's assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_AgencyTypeConfig : IEntityTypeConfiguration<Academic_AgencyType>
    {
        public void Configure(EntityTypeBuilder<Academic_AgencyType> builder)
        {
            // EF's Id naming convention would not pick AgencyTypeCode as the key.
            builder.HasKey(e => e.AgencyTypeCode);
        }
    }
}
