/*
 * Sets PartenerCode as the primary key of Academic_Partener; EF Core identifies and updates each
 * row by that value alone.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PartenerConfig : IEntityTypeConfiguration<Academic_Partener>
    {
        public void Configure(EntityTypeBuilder<Academic_Partener> builder)
        {
            builder.HasKey(e => e.PartenerCode);
        }
    }
}
