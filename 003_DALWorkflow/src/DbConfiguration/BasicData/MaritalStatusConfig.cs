/*
 * Sets MaritalStatusCode as the primary key of MaritalStatus; this is the only rule this
 * configuration class adds to the model.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MaritalStatusConfig : IEntityTypeConfiguration<MaritalStatus>
    {
        public void Configure(EntityTypeBuilder<MaritalStatus> builder)
        {
            builder.HasKey(e => e.MaritalStatusCode);
        }
    }
}
