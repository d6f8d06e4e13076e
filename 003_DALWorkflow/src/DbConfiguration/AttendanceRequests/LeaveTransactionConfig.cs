/*
 * Configure is empty, so this class changes nothing; LeaveTransaction's mapping comes from
 * conventions, attributes or other model-building code.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LeaveTransactionConfig : IEntityTypeConfiguration<LeaveTransaction>
    {
        public void Configure(EntityTypeBuilder<LeaveTransaction> builder)
        {
        }
    }
}
