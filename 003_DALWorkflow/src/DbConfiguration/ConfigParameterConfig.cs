/*
 * Entity Framework Core mapping for ConfigParameter, keyed by ConfigKey and stored in a table that
 * is also named ConfigParameter.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ConfigParameterConfig : IEntityTypeConfiguration<ConfigParameter>
    {
        public void Configure(EntityTypeBuilder<ConfigParameter> builder)
        {
            builder.HasKey(e => e.ConfigKey);

            builder.ToTable("ConfigParameter");
        }
    }
}
