/*
 * Keys Academic_NURole on NURoleCode; this configuration declares only that key and no
 * relationships for the entity.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_NURoleConfig : IEntityTypeConfiguration<Academic_NURole>
    {
        public void Configure(EntityTypeBuilder<Academic_NURole> builder)
        {
            builder.HasKey(e => e.NURoleCode);
        }
    }
}
