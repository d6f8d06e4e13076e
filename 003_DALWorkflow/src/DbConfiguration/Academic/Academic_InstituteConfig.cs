/*
 * Sets InstituteCode as the primary key of Academic_Institute; EF Core rejects tracking two
 * instances with the same code in one context.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_InstituteConfig : IEntityTypeConfiguration<Academic_Institute>
    {
        public void Configure(EntityTypeBuilder<Academic_Institute> builder)
        {
            builder.HasKey(e => e.InstituteCode);
        }
    }
}
