/*
 * Maps the track-type lookup entity for Entity Framework Core with key TrackTypeCode, table
 * Academic_TrackType and name lengths from the shared PropertiesLengthFields constants; unlike the
 * submission-status and thesis-type mappings, it configures no owned Audit.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Workflow;

namespace DAL.Workflow.DbConfiguration.Academic
{
    using Academic = DAL.Workflow.Entities.Academic;

    internal class Academic_TrackTypeConfig : IEntityTypeConfiguration<Academic.Academic_TrackType>
    {
        public void Configure(EntityTypeBuilder<Academic.Academic_TrackType> builder)
        {
            //PK
            builder.HasKey(e => e.TrackTypeCode);
            builder.ToTable("Academic_TrackType");
            builder.Property(e => e.Arabic_Name)
                .HasMaxLength(PropertiesLengthFields.Arabic_NameMaxLength);
            builder.Property(e => e.Name)
                .HasMaxLength(PropertiesLengthFields.NameMaxLength);
        }
    }
}
