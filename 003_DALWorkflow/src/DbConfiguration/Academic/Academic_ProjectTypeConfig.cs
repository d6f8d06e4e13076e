/*
 * Declares ProjectTypeCode as the primary key of Academic_ProjectType, so the database rejects
 * duplicate codes on save.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ProjectTypeConfig : IEntityTypeConfiguration<Academic_ProjectType>
    {
        public void Configure(EntityTypeBuilder<Academic_ProjectType> builder)
        {
            builder.HasKey(e => e.ProjectTypeCode);
        }
    }
}
