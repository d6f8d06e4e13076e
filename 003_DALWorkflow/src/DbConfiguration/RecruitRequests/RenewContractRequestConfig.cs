/*
 * Maps RenewContractRequest, whose primary key MasterRequestCode is also its foreign key to the
 * master request, and links each renewal to a contract through ContractCode.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class RenewContractRequestConfig : IEntityTypeConfiguration<RenewContractRequest>
    {
        public void Configure(EntityTypeBuilder<RenewContractRequest> builder)
        {
            // Because the key is reused as the foreign key below, each master request can have at
            // most one renewal.
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne(d => d.MasterRequestCodeNavigation)
                .WithOne(p => p.RenewContractRequestNavigations)
                .HasForeignKey<RenewContractRequest>(d => d.MasterRequestCode);

            // One contract can have many renewals, and they are reachable through its
            // RenewContractRequestNavigations collection.
            builder.HasOne(d => d.ContractNavigation)
                .WithMany(p => p.RenewContractRequestNavigations)
                .HasForeignKey(d => d.ContractCode);
        }
    }
}
