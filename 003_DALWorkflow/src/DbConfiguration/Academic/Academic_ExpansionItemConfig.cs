/*
 * Sets the EF Core primary key of Academic_ExpansionItem, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ExpansionItemConfig : IEntityTypeConfiguration<Academic_ExpansionItem>
    {
        public void Configure(EntityTypeBuilder<Academic_ExpansionItem> builder)
        {
            // EF's Id naming convention would not pick ExpansionItemCode as the key.
            builder.HasKey(e => e.ExpansionItemCode);
        }
    }
}
