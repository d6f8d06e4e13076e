/*
 * Keys AirTicketDue by AirTicketDueCode and fixes its table name to AirTicketDue, so the name does
 * not depend on naming conventions.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class AirTicketDueConfig : IEntityTypeConfiguration<AirTicketDue>
    {
        public void Configure(EntityTypeBuilder<AirTicketDue> builder)
        {
            builder.HasKey(e => e.AirTicketDueCode);

            builder.ToTable("AirTicketDue");
        }
    }
}
