/*
 * Entity Framework Core mapping for LoanRequestSignature, attaching signature rows to a
 * LoanRequest and to a user.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class LoanRequestSignatureConfig : IEntityTypeConfiguration<LoanRequestSignature>
    {
        public void Configure(EntityTypeBuilder<LoanRequestSignature> builder)
        {
            // No navigation from the signature to its loan; the loan lists its signatures in
            // LoanRequestSignatures, matched on LoanRequestId.
            builder.HasOne<LoanRequest>()
                .WithMany(p => p.LoanRequestSignatures)
                .HasForeignKey(d => d.LoanRequestId);

            // UserId refers to the signing user through UserCodeNavigation.
            builder.HasOne(d => d.UserCodeNavigation)
                .WithMany()
                .HasForeignKey(d => d.UserId);
        }
    }
}
