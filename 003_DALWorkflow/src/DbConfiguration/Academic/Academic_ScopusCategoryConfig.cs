/*
 * Uses ScopusCategoryCode as the primary key of Academic_ScopusCategory, so each category code is
 * stored once and is required.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ScopusCategoryConfig : IEntityTypeConfiguration<Academic_ScopusCategory>
    {
        public void Configure(EntityTypeBuilder<Academic_ScopusCategory> builder)
        {
            builder.HasKey(e => e.ScopusCategoryCode);
        }
    }
}
