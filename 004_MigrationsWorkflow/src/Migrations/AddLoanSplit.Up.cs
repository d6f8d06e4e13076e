/*
 * A schema migration for loan splits. Applying it creates two SQL Server tables, and rolling it
 * back drops them. Entity Framework Core's migrations runner calls Up and Down, and Down removes
 * the same two tables that Up creates.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Migrations.Workflow.Migrations
{
    /// <summary>
    /// The loan split tables: a loan type's split settings and a loan request's split details.
    /// </summary>
    public partial class AddLoanSplit
    {
        /// <summary>
        /// Neither table declares a foreign key, so the two tables do not depend on the order in
        /// which they are created.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "LoanTypeSplit",
                columns: table => new
                {
                    LoanTypeCode = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    // LoanTypeCode is the whole key and has no identity annotation, so each insert
                    // must supply its own unique code.
                    table.PrimaryKey("PK_LoanTypeSplit", x => x.LoanTypeCode);
                });

            // SQL Server generates the key as an identity with seed 1 and step 1, so the first row
            // gets 1 and the next gets 2.
            migrationBuilder.CreateTable(
                name: "LoanRequestSplitDetail",
                columns: table => new
                {
                    LoanRequestSplitDetailId = table.Column<long>(nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    LoanRequestId = table.Column<long>(nullable: false),
                    LoanPercentage = table.Column<double>(nullable: true),
                    CalculateNumber = table.Column<int>(nullable: true),
                    IsInstallment = table.Column<bool>(nullable: false),
                    MaxInstallmentsCount = table.Column<int>(nullable: true),
                    InstallmentsCount = table.Column<int>(nullable: true),
                    Period = table.Column<int>(nullable: false),
                    PYear = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LoanRequestSplitDetail", x => x.LoanRequestSplitDetailId);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops the tables in the reverse of the order Up created them.
            migrationBuilder.DropTable(name: "LoanRequestSplitDetail");
            migrationBuilder.DropTable(name: "LoanTypeSplit");
        }
    }
}
