/*
 * Sets RecurrenceTypeCode as the primary key of Academic_RecurrenceType; EF Core uses it to
 * identify rows when tracking and updating.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_RecurrenceTypeConfig : IEntityTypeConfiguration<Academic_RecurrenceType>
    {
        public void Configure(EntityTypeBuilder<Academic_RecurrenceType> builder)
        {
            builder.HasKey(e => e.RecurrenceTypeCode);
        }
    }
}
