/*
 * Entity Framework Core mapping for PromotionRequest, keyed by PromotionRequestCode, with
 * many-to-one references to employee, track, creator, approval statuses, reason, location, level,
 * section and position. Each reference uses its own foreign key property and exposes no collection
 * on the referenced side. Conditions, details and signatures configure their own links to this
 * entity.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PromotionRequestConfig : IEntityTypeConfiguration<PromotionRequest>
    {
        public void Configure(EntityTypeBuilder<PromotionRequest> builder)
        {
            builder.HasKey(e => e.PromotionRequestCode);

            // EmployeeCode is the employee being promoted, and CreatedBy on the creator
            // relationship is a separate user reference.
            builder.HasOne(d => d.EmployeesCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.EmployeeCode);

            builder.HasOne(d => d.TrackCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.TrackCode);

            builder.HasOne(d => d.CreatorUserCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.CreatedBy);

            // DepartmentApproval and HRApproval are two independent foreign keys to status
            // entities, so one request holds separate department and HR states.
            builder.HasOne(d => d.DepartmentApprovalStatusCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.DepartmentApproval);

            builder.HasOne(d => d.HRApprovalStatusCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.HRApproval);

            builder.HasOne(d => d.PromotionReasonsCodeNagation)
                .WithMany()
                .HasForeignKey(d => d.PromotionReasonCode);

            builder.HasOne(d => d.LocationCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.LocationCode);

            // LevelCode is reached through the navigation named LevelCodeNavigationCodeNavgation.
            builder.HasOne(d => d.LevelCodeNavigationCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.LevelCode);

            builder.HasOne(d => d.SectionCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.SectionCode);

            builder.HasOne(d => d.PositionCodeNavgation)
                .WithMany()
                .HasForeignKey(d => d.PositionCode);
        }
    }
}
