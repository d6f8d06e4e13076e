/*
 * Entity Framework Core mapping for Division, keyed by DivisionCode and stored in the Divisions
 * table.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class DivisionConfig : IEntityTypeConfiguration<Division>
    {
        public void Configure(EntityTypeBuilder<Division> builder)
        {
            builder.HasKey(e => e.DivisionCode);

            builder.ToTable("Divisions");
        }
    }
}
