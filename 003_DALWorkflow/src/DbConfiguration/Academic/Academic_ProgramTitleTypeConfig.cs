/*
 * Makes ProgramTitleTypeCode the primary key of Academic_ProgramTitleType; EF Core finds, tracks
 * and updates rows by that code.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ProgramTitleTypeConfig : IEntityTypeConfiguration<Academic_ProgramTitleType>
    {
        public void Configure(EntityTypeBuilder<Academic_ProgramTitleType> builder)
        {
            builder.HasKey(e => e.ProgramTitleTypeCode);
        }
    }
}
