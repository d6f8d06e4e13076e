/*
 * Entity Framework Core mapping for TimePermissionsKind whose primary key is the
 * ComeLateOrOutEarly property, so no two rows may share that value.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TimePermissionsKindConfig : IEntityTypeConfiguration<TimePermissionsKind>
    {
        public void Configure(EntityTypeBuilder<TimePermissionsKind> builder)
        {
            builder.HasKey(e => e.ComeLateOrOutEarly);
        }
    }
}
