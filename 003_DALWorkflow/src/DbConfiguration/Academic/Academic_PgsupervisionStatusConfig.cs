/*
 * Gives Academic_PgsupervisionStatus the primary key PgsupervisionStatusCode; no relationships or
 * other mapping rules are declared for this entity here.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PgsupervisionStatusConfig : IEntityTypeConfiguration<Academic_PgsupervisionStatus>
    {
        public void Configure(EntityTypeBuilder<Academic_PgsupervisionStatus> builder)
        {
            builder.HasKey(e => e.PgsupervisionStatusCode);
        }
    }
}
