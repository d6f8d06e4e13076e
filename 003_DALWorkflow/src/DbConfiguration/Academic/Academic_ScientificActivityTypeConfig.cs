/*
 * Keys Academic_ScientificActivityType on ScientificActivityTypeCode; the configuration stops at
 * the key and declares no relationships.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ScientificActivityTypeConfig : IEntityTypeConfiguration<Academic_ScientificActivityType>
    {
        public void Configure(EntityTypeBuilder<Academic_ScientificActivityType> builder)
        {
            builder.HasKey(e => e.ScientificActivityTypeCode);
        }
    }
}
