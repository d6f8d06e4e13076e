/*
 * Maps the submission-status lookup entity for Entity Framework Core: keyed by
 * SubmissionStatusCode, stored in table Academic_SubmissionStatus, with name lengths capped by
 * shared constants and an owned Audit value.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Workflow;

namespace DAL.Workflow.DbConfiguration.Academic
{
    using Academic = DAL.Workflow.Entities.Academic;

    internal class Academic_SubmissionStatusConfig : IEntityTypeConfiguration<Academic.Academic_SubmissionStatus>
    {
        public void Configure(EntityTypeBuilder<Academic.Academic_SubmissionStatus> builder)
        {
            //PK
            builder.HasKey(e => e.SubmissionStatusCode);
            builder.ToTable("Academic_SubmissionStatus");
            builder.Property(e => e.Arabic_Name)
                .HasMaxLength(PropertiesLengthFields.Arabic_NameMaxLength);
            builder.Property(e => e.Name)
                .HasMaxLength(PropertiesLengthFields.NameMaxLength);

            // Each OwnsOne call on Audit configures the same owned navigation, so the later calls
            // refine this one mapping: creation date becomes a required datetime column,
            // modification date an optional one.
            builder.OwnsOne(e => e.Audit);

            builder.OwnsOne(b => b.Audit)
                .Property(b => b.CreationDate)
                .HasColumnType("datetime")
                .IsRequired(true);

            builder.OwnsOne(b => b.Audit)
                .Property(b => b.ModificationDate)
                .HasColumnType("datetime")
                .IsRequired(false);
        }
    }
}
