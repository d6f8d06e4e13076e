/*
 * Entity Framework Core mapping for CostCenter in the CostCenter table, keyed by the CostCenter1
 * property.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class CostCenterConfig : IEntityTypeConfiguration<CostCenter>
    {
        public void Configure(EntityTypeBuilder<CostCenter> builder)
        {
            builder.HasKey(e => e.CostCenter1);

            builder.ToTable("CostCenter");

            // A C# member cannot have the same name as its class, so this line maps the property
            // CostCenter1 to the column CostCenter.
            builder.Property(e => e.CostCenter1).HasColumnName("CostCenter");
        }
    }
}
