/*
 * Sets AirTicketConditionCode as the single-column primary key of AirTicketCondition; this class
 * changes nothing else in the mapping.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class AirTicketConditionConfig : IEntityTypeConfiguration<AirTicketCondition>
    {
        public void Configure(EntityTypeBuilder<AirTicketCondition> builder)
        {
            builder.HasKey(e => e.AirTicketConditionCode);
        }
    }
}
