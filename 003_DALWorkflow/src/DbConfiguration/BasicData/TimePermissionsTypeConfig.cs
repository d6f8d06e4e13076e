/*
 * Entity Framework Core mapping for TimePermissionsType that uses TimePermissionCode as the
 * primary key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TimePermissionsTypeConfig : IEntityTypeConfiguration<TimePermissionsType>
    {
        public void Configure(EntityTypeBuilder<TimePermissionsType> builder)
        {
            builder.HasKey(e => e.TimePermissionCode);
        }
    }
}
