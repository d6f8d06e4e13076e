/*
 * Maps the thesis-type lookup entity for Entity Framework Core: keyed by ThesisTypeCode, stored in
 * table Academic_ThesisTypes, with name lengths capped by shared constants and an owned Audit
 * value.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SharedKernel.Workflow;

namespace DAL.Workflow.DbConfiguration.Academic
{
    using Academic = DAL.Workflow.Entities.Academic;

    internal class Academic_ThesisTypeConfig : IEntityTypeConfiguration<Academic.Academic_ThesisType>
    {
        public void Configure(EntityTypeBuilder<Academic.Academic_ThesisType> builder)
        {
            //PK
            builder.HasKey(e => e.ThesisTypeCode);
            builder.ToTable("Academic_ThesisTypes");
            builder.Property(e => e.Arabic_Name)
                .HasMaxLength(PropertiesLengthFields.Arabic_NameMaxLength);
            builder.Property(e => e.Name)
                .HasMaxLength(PropertiesLengthFields.NameMaxLength);

            // Later OwnsOne calls on Audit return the same owned mapping, adding a required
            // datetime creation date and a nullable datetime modification date to it.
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
