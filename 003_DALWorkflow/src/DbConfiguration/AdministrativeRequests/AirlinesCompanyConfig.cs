/*
 * Gives AirlinesCompany the primary key AirlinesCompanyCode; the configuration declares only this
 * key and no relationships.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class AirlinesCompanyConfig : IEntityTypeConfiguration<AirlinesCompany>
    {
        public void Configure(EntityTypeBuilder<AirlinesCompany> builder)
        {
            builder.HasKey(e => e.AirlinesCompanyCode);
        }
    }
}
