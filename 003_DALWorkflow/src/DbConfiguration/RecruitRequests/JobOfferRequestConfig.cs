/*
 * Maps job offer requests to WF_JobOfferRequests and marks the job, user and offer codes required.
 * Each row shares its master request's key, giving a one-to-one link.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration.RecruitRequests
{
	public class JobOfferRequestConfig : IEntityTypeConfiguration<JobOfferRequest>
	{
		public void Configure(EntityTypeBuilder<JobOfferRequest> builder)
		{
			builder.ToTable("WF_JobOfferRequests");

			builder.HasKey(m => m.MasterRequestCode);

			builder.Property(m => m.RecruitJobCode)
				.IsRequired();

			builder.Property(m => m.ForeignerUserCode)
				.IsRequired();

			builder.Property(m => m.JobOfferCode)
				.IsRequired();

			// Deleting a master request does not cascade. EF Core only clears this key on job
			// offer requests it is tracking.
			builder.HasOne(d => d.MasterRequestCodeNavigation)
				.WithOne(p => p.JobOfferRequest)
				.HasForeignKey<JobOfferRequest>(d => d.MasterRequestCode)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_WF_JobOfferRequest_WF_MasterRequests");
		}
	}
}
