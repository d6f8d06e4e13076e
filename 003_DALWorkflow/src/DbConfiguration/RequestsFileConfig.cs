/*
 * Maps RequestsFile to the RequestsFiles table with RequestFileCode as its primary key; no
 * relationships are configured for it.
 */
using DAL.Workflow.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class RequestsFileConfig : IEntityTypeConfiguration<RequestsFile>
    {
        public void Configure(EntityTypeBuilder<RequestsFile> builder)
        {
            builder.HasKey(e => e.RequestFileCode);

            builder.ToTable("RequestsFiles");
        }
    }
}
