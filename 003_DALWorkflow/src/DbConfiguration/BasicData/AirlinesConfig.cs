/*
 * Declares AirlineCode as the primary key for Airlines; this class configures no relationships,
 * columns or table name.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class AirlinesConfig : IEntityTypeConfiguration<Airlines>
    {
        public void Configure(EntityTypeBuilder<Airlines> builder)
        {
            builder.HasKey(e => e.AirlineCode);
        }
    }
}
