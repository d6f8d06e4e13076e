/*
 * Entity Framework Core mapping for Notification, keyed by NotificationCode and stored in the
 * Notifications table.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class NotificationConfig : IEntityTypeConfiguration<Notification>
    {
        public void Configure(EntityTypeBuilder<Notification> builder)
        {
            builder.HasKey(e => e.NotificationCode);

            builder.ToTable("Notifications");
        }
    }
}
