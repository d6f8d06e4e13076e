/*
 * Entity Framework Core mapping for WfCostCenter that sets CostCenterCode as its primary key and
 * leaves everything else to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfCostCenterConfig : IEntityTypeConfiguration<WfCostCenter>
    {
        public void Configure(EntityTypeBuilder<WfCostCenter> builder)
        {
            builder.HasKey(e => e.CostCenterCode);
        }
    }
}
