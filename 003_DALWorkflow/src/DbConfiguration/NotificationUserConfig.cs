/*
 * Entity Framework Core mapping for NotificationUser in the NotificationUsers table, keyed by
 * NotificationUserCode.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class NotificationUserConfig : IEntityTypeConfiguration<NotificationUser>
    {
        public void Configure(EntityTypeBuilder<NotificationUser> builder)
        {
            builder.HasKey(e => e.NotificationUserCode);

            builder.ToTable("NotificationUsers");

            // Two-way link on NotificationCode: each row reaches its notification through
            // NotificationCodeNavigation, and the notification lists its rows in
            // NotificationUsers.
            builder.HasOne(d => d.NotificationCodeNavigation)
                .WithMany(p => p.NotificationUsers)
                .HasForeignKey(d => d.NotificationCode);
        }
    }
}
