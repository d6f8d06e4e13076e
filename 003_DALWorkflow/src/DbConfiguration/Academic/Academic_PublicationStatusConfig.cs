/*
 * Uses PublicationStatusCode as the primary key of Academic_PublicationStatus; this configuration
 * adds nothing beyond that key.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PublicationStatusConfig : IEntityTypeConfiguration<Academic_PublicationStatus>
    {
        public void Configure(EntityTypeBuilder<Academic_PublicationStatus> builder)
        {
            builder.HasKey(e => e.PublicationStatusCode);
        }
    }
}
