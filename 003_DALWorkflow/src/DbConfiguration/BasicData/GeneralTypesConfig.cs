/*
 * Sets GeneralTypeCode as the primary key of the GeneralTypes entity; this class configures
 * nothing else.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class GeneralTypesConfig : IEntityTypeConfiguration<GeneralTypes>
    {
        public void Configure(EntityTypeBuilder<GeneralTypes> builder)
        {
            builder.HasKey(e => e.GeneralTypeCode);
        }
    }
}
