/*
 * Declares TargetAchievementStatusCode as the primary key of TargetAchievementStatus; this class
 * sets no relationships or column rules.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TargetAchievementStatusConfig : IEntityTypeConfiguration<TargetAchievementStatus>
    {
        public void Configure(EntityTypeBuilder<TargetAchievementStatus> builder)
        {
            builder.HasKey(e => e.TargetAchievementStatusCode);
        }
    }
}
