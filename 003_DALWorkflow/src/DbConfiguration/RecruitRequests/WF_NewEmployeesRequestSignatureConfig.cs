/*
 * Maps signatures on a new-employees request with NewEmployeesRequestSignatureCode as the key.
 * Each signature belongs to one request and one security user.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewEmployeesRequestSignatureConfig : IEntityTypeConfiguration<WF_NewEmployeesRequestSignature>
    {
        public void Configure(EntityTypeBuilder<WF_NewEmployeesRequestSignature> builder)
        {
            builder.HasKey(e => e.NewEmployeesRequestSignatureCode);

            // The request exposes its signatures through
            // NewEmployeesRequestSignatureNavigationNavigation.
            builder.HasOne(d => d.NewEmployeesRequestCodeNavigations)
                .WithMany(p => p.NewEmployeesRequestSignatureNavigationNavigation)
                .HasForeignKey(d => d.NewEmployeesRequestCode);

            // UserCode is the foreign key to the signing user, and users get no collection back.
            builder.HasOne(d => d.SecurityUserCodeNavigations)
                .WithMany()
                .HasForeignKey(d => d.UserCode);
        }
    }
}
