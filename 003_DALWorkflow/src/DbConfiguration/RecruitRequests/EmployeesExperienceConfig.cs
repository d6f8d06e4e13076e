/*
 * Maps experience records that belong to a new hire request onto WF_EmployeesExperiences. It sets
 * the key constraint name, the date column types and the string length limits.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration.RecruitRequests
{
	public class EmployeesExperienceConfig : IEntityTypeConfiguration<WF_EmployeesExperiences>
	{
		public void Configure(EntityTypeBuilder<WF_EmployeesExperiences> builder)
		{
			// The key constraint keeps the name PK_WF_PreviousExperiences, so generated migrations
			// use it instead of a name derived from the table.
			builder.HasKey(e => e.EmployeesExperienceCode)
				.HasName("PK_WF_PreviousExperiences");

			builder.ToTable("WF_EmployeesExperiences");

			builder.Property(e => e.DateFrom).HasColumnType("datetime");

			builder.Property(e => e.DateTo).HasColumnType("datetime");

			builder.Property(e => e.PlaceName).HasMaxLength(150);

			builder.Property(e => e.Position)
				.IsRequired()
				.HasMaxLength(150);

			builder.Property(e => e.ReasonLeave).HasMaxLength(200);

			// When a tracked new hire request is deleted, EF Core nulls this foreign key on loaded
			// experiences, and the database constraint itself takes no action.
			builder.HasOne(d => d.NewHireRequestCodeNavigation)
				.WithMany(p => p.WfEmployeesExperiences)
				.HasForeignKey(d => d.NewHireRequestCode)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_PreviousExperiences_WF_NewHireRequest");
		}
	}
}
