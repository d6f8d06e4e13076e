/*
 * Links each offer file to its offer through AirTicketOfferCode. The file has no navigation of its
 * own, so files are reached from the offer's WfAirTicketOfferFiles collection.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WfAirTicketOfferFileConfig : IEntityTypeConfiguration<WfAirTicketOfferFile>
    {
        public void Configure(EntityTypeBuilder<WfAirTicketOfferFile> builder)
        {
            builder.HasKey(e => e.AirTicketOfferFileCode);
            builder.HasOne<WF_AirTicketOffer>().WithMany(p => p.WfAirTicketOfferFiles).HasForeignKey(d => d.AirTicketOfferCode);
        }
    }
}
