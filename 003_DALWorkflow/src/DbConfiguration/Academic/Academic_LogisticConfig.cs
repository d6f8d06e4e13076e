/*
 * Declares LogisticCode as the primary key of Academic_Logistic, which the database enforces as
 * unique and non-null for every row.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_LogisticConfig : IEntityTypeConfiguration<Academic_Logistic>
    {
        public void Configure(EntityTypeBuilder<Academic_Logistic> builder)
        {
            builder.HasKey(e => e.LogisticCode);
        }
    }
}
