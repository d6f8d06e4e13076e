/*
 * Uses OnCampusLocationCode as the primary key of Academic_OnCampusLocation, so saving a second
 * row with an existing code fails.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_OnCampusLocationConfig : IEntityTypeConfiguration<Academic_OnCampusLocation>
    {
        public void Configure(EntityTypeBuilder<Academic_OnCampusLocation> builder)
        {
            builder.HasKey(e => e.OnCampusLocationCode);
        }
    }
}
