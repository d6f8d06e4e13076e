/*
 * Keys MaintenanceType by MaintenanceTypeCode; this class leaves its table, columns and any
 * relationships unconfigured.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MaintenanceTypeConfig : IEntityTypeConfiguration<MaintenanceType>
    {
        public void Configure(EntityTypeBuilder<MaintenanceType> builder)
        {
            builder.HasKey(e => e.MaintenanceTypeCode);
        }
    }
}
