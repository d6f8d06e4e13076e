/*
 * Maps Section to the Sections table keyed by SectionCode, and links many sections to one
 * department.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SectionConfig : IEntityTypeConfiguration<Section>
    {
        public void Configure(EntityTypeBuilder<Section> builder)
        {
            builder.HasKey(e => e.SectionCode);

            builder.ToTable("Sections");

            // DepartmentCode is the foreign key, and the department side gets no collection of
            // sections.
            builder.HasOne(d => d.DepartmentCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.DepartmentCode);
        }
    }
}
