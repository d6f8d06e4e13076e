/*
 * Gives Academic_PublicationType the primary key PublicationTypeCode, which must be unique and
 * present for every row saved.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PublicationTypeConfig : IEntityTypeConfiguration<Academic_PublicationType>
    {
        public void Configure(EntityTypeBuilder<Academic_PublicationType> builder)
        {
            builder.HasKey(e => e.PublicationTypeCode);
        }
    }
}
