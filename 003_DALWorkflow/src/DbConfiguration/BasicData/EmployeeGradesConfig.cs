/*
 * Makes EmployeeGradeCode the primary key of EmployeeGrades; this class applies no other
 * configuration.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeeGradesConfig : IEntityTypeConfiguration<EmployeeGrades>
    {
        public void Configure(EntityTypeBuilder<EmployeeGrades> builder)
        {
            builder.HasKey(e => e.EmployeeGradeCode);
        }
    }
}
