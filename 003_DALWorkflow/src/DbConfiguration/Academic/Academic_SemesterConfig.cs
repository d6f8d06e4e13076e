/*
 * Sets SemesterCode as the primary key of Academic_Semester; EF Core identifies and tracks each
 * semester row by that code.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_SemesterConfig : IEntityTypeConfiguration<Academic_Semester>
    {
        public void Configure(EntityTypeBuilder<Academic_Semester> builder)
        {
            builder.HasKey(e => e.SemesterCode);
        }
    }
}
