/*
 * Maps the assignment request entity to the WF_AssignmentRequests table; EF Core calls Configure
 * while it builds the model. The row shares its key with its master request, which makes a
 * one-to-one link. It also points to section, general type, contract, basis and currency rows
 * through foreign keys. Required flags make those columns non-nullable in the schema.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration.RecruitRequests
{
	public class AssignmentRequestConfig : IEntityTypeConfiguration<AssignmentRequest>
	{
		public void Configure(EntityTypeBuilder<AssignmentRequest> builder)
		{
			builder.ToTable("WF_AssignmentRequests");

			// The key is also the foreign key to the master request. Each master request therefore
			// has at most one assignment request, and that request takes its code.
			builder.HasKey(m => m.MasterRequestCode);

			builder.Property(m => m.AssignmentStatusCode)
				.IsRequired();

			builder.Property(m => m.AssignmentTypeCode)
				.IsRequired();

			builder.Property(m => m.GeneralTypeCode)
				.IsRequired();

			// Both contract dates get their SQL column type from a shared constant rather than a
			// literal type name.
			builder.Property(m => m.ContractStartDate)
				.HasColumnType(SharedKernel.Global.PropertiesDataTypeSQL.DataTypeDateTime)
				.IsRequired();

			builder.Property(m => m.ContractEndDate)
				.HasColumnType(SharedKernel.Global.PropertiesDataTypeSQL.DataTypeDateTime)
				.IsRequired();

			// Under NoAction, EF Core does not touch assignment requests when a section or general
			// type is deleted, and the database constraint decides the outcome.
			builder.HasOne(d => d.SectionCodeNavigation)
				.WithMany(p => p.AssignmentRequestNavigations)
				.HasForeignKey(d => d.SectionCode)
				.OnDelete(DeleteBehavior.NoAction)
				.HasConstraintName("FK_WF_AssignmentRequest_Sections");

			builder.HasOne(d => d.GeneralTypeCodeNavigation)
				.WithMany(p => p.AssignmentRequestNavigations)
				.HasForeignKey(d => d.GeneralTypeCode)
				.OnDelete(DeleteBehavior.NoAction)
				.HasConstraintName("FK_WF_AssignmentRequest_GeneralTypes");

			builder.HasOne(d => d.MasterRequestCodeNavigation)
				.WithOne(p => p.AssignmentRequestNavigations)
				.HasForeignKey<AssignmentRequest>(d => d.MasterRequestCode)
				.OnDelete(DeleteBehavior.ClientSetNull)
				.HasConstraintName("FK_AssignmentRequest_WF_MasterRequests");

			// These three links set no delete behavior, so EF Core's default applies: cascade when
			// the foreign key is non-nullable, client set-null otherwise.
			builder.HasOne(d => d.ContractNavigation)
				.WithMany(p => p.AssignmentRequestNavigations)
				.HasForeignKey(d => d.SubContractCode)
				.HasConstraintName("FK_AssignmentRequest_Contract");

			builder.HasOne(d => d.BasisNavigation)
				.WithMany(p => p.AssignmentRequestNavigations)
				.HasForeignKey(d => d.BandCode)
				.HasConstraintName("FK_AssignmentRequest_Basis");

			builder.HasOne(d => d.CurrencyNavigation)
				.WithMany(p => p.AssignmentRequestNavigations)
				.HasForeignKey(d => d.CurrencyCode)
				.HasConstraintName("FK_AssignmentRequest_Currency");

		}
	}
}
