/*
 * Sets EstablishmentCode as the primary key of Establishment; this class adds no relationships,
 * indexes or column rules.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EstablishmentConfig : IEntityTypeConfiguration<Establishment>
    {
        public void Configure(EntityTypeBuilder<Establishment> builder)
        {
            builder.HasKey(e => e.EstablishmentCode);
        }
    }
}
