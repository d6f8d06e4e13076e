/*
 * Entity Framework Core mapping for MobileNotificationTemplate, keyed by
 * MobileNotificationTemplateCode and stored in a table with the same name as the class.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MobileNotificationTemplateConfig : IEntityTypeConfiguration<MobileNotificationTemplate>
    {
        public void Configure(EntityTypeBuilder<MobileNotificationTemplate> builder)
        {
            builder.HasKey(e => e.MobileNotificationTemplateCode);

            builder.ToTable("MobileNotificationTemplate");
        }
    }
}
