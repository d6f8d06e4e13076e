/*
 * Uses SubContractCode as the primary key for EmployeesSubContract, so rows are unique by
 * sub-contract code, not by employee.
 */
using DAL.Workflow.Entities.BasicData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class EmployeesSubContractConfig : IEntityTypeConfiguration<EmployeesSubContract>
    {
        public void Configure(EntityTypeBuilder<EmployeesSubContract> builder)
        {
            builder.HasKey(e => e.SubContractCode);
        }
    }
}
