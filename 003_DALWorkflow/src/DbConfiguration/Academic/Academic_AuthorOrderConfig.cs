/*
 * Sets the EF Core primary key of Academic_AuthorOrder through WorkflowContext's assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_AuthorOrderConfig : IEntityTypeConfiguration<Academic_AuthorOrder>
    {
        public void Configure(EntityTypeBuilder<Academic_AuthorOrder> builder)
        {
            // EF's Id naming convention would not pick AuthorOrderCode as the key.
            builder.HasKey(e => e.AuthorOrderCode);
        }
    }
}
