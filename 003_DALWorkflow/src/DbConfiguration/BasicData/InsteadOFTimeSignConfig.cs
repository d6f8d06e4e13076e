/*
 * Keys InsteadOFTimeSign by InsteadOFTimeSignCode; this class defines no relationships or table
 * name for it.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class InsteadOFTimeSignConfig : IEntityTypeConfiguration<InsteadOFTimeSign>
    {
        public void Configure(EntityTypeBuilder<InsteadOFTimeSign> builder)
        {
            builder.HasKey(e => e.InsteadOFTimeSignCode);
        }
    }
}
