/*
 * Makes FactorTypeCode the primary key of FactorType; this class configures nothing else for the
 * entity.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FactorTypeConfig : IEntityTypeConfiguration<FactorType>
    {
        public void Configure(EntityTypeBuilder<FactorType> builder)
        {
            builder.HasKey(e => e.FactorTypeCode);
        }
    }
}
