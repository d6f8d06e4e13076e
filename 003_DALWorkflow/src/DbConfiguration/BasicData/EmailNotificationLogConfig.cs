/*
 * Identifies each email notification log entry by EmailNotificationLogCode, its primary key; this
 * class maps no relationships for the log.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmailNotificationLogConfig : IEntityTypeConfiguration<EmailNotificationLog>
    {
        public void Configure(EntityTypeBuilder<EmailNotificationLog> builder)
        {
            builder.HasKey(e => e.EmailNotificationLogCode);
        }
    }
}
