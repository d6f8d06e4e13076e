/*
 * Makes FundStatusCode the primary key of Academic_FundStatus, so each code identifies one row;
 * nothing else about the entity is configured here.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_FundStatusConfig : IEntityTypeConfiguration<Academic_FundStatus>
    {
        public void Configure(EntityTypeBuilder<Academic_FundStatus> builder)
        {
            builder.HasKey(e => e.FundStatusCode);
        }
    }
}
