/*
 * Keys EmployeeLaborOffice on EmployeeCode alone, so the table can hold at most one row per
 * employee code.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeeLaborOfficeConfig : IEntityTypeConfiguration<EmployeeLaborOffice>
    {
        public void Configure(EntityTypeBuilder<EmployeeLaborOffice> builder)
        {
            builder.HasKey(e => e.EmployeeCode);
        }
    }
}
