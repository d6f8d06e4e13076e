/*
 * Entity Framework Core mapping for TimeSheetRequestDetail, holding lines under a master request,
 * one per monthly effect type.
 */
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class TimeSheetRequestDetailConfig : IEntityTypeConfiguration<TimeSheetRequestDetail>
    {
        public void Configure(EntityTypeBuilder<TimeSheetRequestDetail> builder)
        {
            // Composite key: each MonthlyEffectTypeCode appears at most once within one master
            // request.
            builder.HasKey(e => new { e.MasterRequestCode, e.MonthlyEffectTypeCode });
            // The master request lists these rows in TimeSheetRequestDetail.
            builder.HasOne(d => d.MasterRequestCodeNavigation).WithMany(p => p.TimeSheetRequestDetail).HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
