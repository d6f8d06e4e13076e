/*
 * Keys air ticket offers by AirTicketOfferCode. Each offer belongs to one air ticket request,
 * which lists its offers in AirTicketOffers, and points at an airline company through
 * AirlinesCompanyCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_AirTicketOfferConfig : IEntityTypeConfiguration<WF_AirTicketOffer>
    {
        public void Configure(EntityTypeBuilder<WF_AirTicketOffer> builder)
        {
            builder.HasKey(e => e.AirTicketOfferCode);
            builder.HasOne(d => d.AirTicketRequestCodeNavigation).WithMany(p => p.AirTicketOffers).HasForeignKey(d => d.AirTicketRequestCode);
            builder.HasOne(d => d.AirlinesCompanyCodeNavigation).WithMany().HasForeignKey(d => d.AirlinesCompanyCode);
        }
    }
}
