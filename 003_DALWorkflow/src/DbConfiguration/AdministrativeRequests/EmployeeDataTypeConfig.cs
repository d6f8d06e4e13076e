/*
 * Sets EmployeeDataTypeCode as the primary key of EmployeeDataType, so each code identifies
 * exactly one row in its table.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeeDataTypeConfig : IEntityTypeConfiguration<EmployeeDataType>
    {
        public void Configure(EntityTypeBuilder<EmployeeDataType> builder)
        {
            builder.HasKey(e => e.EmployeeDataTypeCode);
        }
    }
}
