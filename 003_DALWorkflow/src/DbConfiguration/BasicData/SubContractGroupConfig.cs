/*
 * Entity Framework Core mapping for SubContractGroup that uses SubContractGroupCode as the primary
 * key, leaving table and column names to convention.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class SubContractGroupConfig : IEntityTypeConfiguration<SubContractGroup>
    {
        public void Configure(EntityTypeBuilder<SubContractGroup> builder)
        {
            builder.HasKey(e => e.SubContractGroupCode);
        }
    }
}
