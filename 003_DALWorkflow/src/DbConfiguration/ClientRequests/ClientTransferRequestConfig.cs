/*
 * Entity Framework Core mapping for ClientTransferRequest, whose primary key MasterRequestCode is
 * also its link to a WfClientMasterRequest.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.ClientRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class ClientTransferRequestConfig : IEntityTypeConfiguration<ClientTransferRequest>
    {
        public void Configure(EntityTypeBuilder<ClientTransferRequest> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);
            // The key doubles as the foreign key, so each row extends exactly one
            // WfClientMasterRequest one-to-one, and neither side has a navigation property.
            builder.HasOne<WfClientMasterRequest>().WithOne().HasForeignKey<ClientTransferRequest>(d => d.MasterRequestCode);
        }
    }
}
