/*
 * Defines the EF Core context for the workflow database. It exposes DbSets for requests,
 * signatures, employees, security users and lookup data. When no options supply a provider, it
 * falls back to SQL Server with a connection string from AppConfiguration. All entity mappings
 * come from the configuration classes in its own assembly.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;

namespace DAL.Workflow.ApplicationContext
{
    public partial class WorkflowContext : DbContext
    {
        /// <summary>
        /// Leaves the options unset, so OnConfiguring supplies the SQL Server connection.
        /// </summary>
        public WorkflowContext()
        {
        }

        /// <summary>
        /// Used when the caller builds the options; if they already set a provider, OnConfiguring
        /// changes nothing.
        /// </summary>
        public WorkflowContext(DbContextOptions<WorkflowContext> options)
            : base(options)
        {
        }

        /// <summary>
        /// Each set is virtual, so a derived type or mock can override it.
        /// </summary>
        public virtual DbSet<AirTicketDue> AirTicketDues { get; set; }
        public virtual DbSet<AssignmentRequest> AssignmentRequests { get; set; }
        public virtual DbSet<Budget> Budgets { get; set; }
        public virtual DbSet<CompensationAllowanceType> CompensationAllowanceTypes { get; set; }
        public virtual DbSet<EmpDelegation> EmpDelegations { get; set; }
        public virtual DbSet<Employee> Employees { get; set; }
        public virtual DbSet<FinancialPaymentType> FinancialPaymentTypes { get; set; }
        public virtual DbSet<GeneralRequestType> GeneralRequestTypes { get; set; }
        public virtual DbSet<LoanTypeDetials> LoanTypeDetials { get; set; }
        public virtual DbSet<LoanType> LoanTypes { get; set; }
        public virtual DbSet<OverTimeRequestFinalSignature> OverTimeRequestFinalSignatures { get; set; }
        public virtual DbSet<OverTimeRequestSignature> OverTimeRequestSignatures { get; set; }
        public virtual DbSet<OverTimeRequest> OverTimeRequests { get; set; }
        public virtual DbSet<OvertimeType> OvertimeTypes { get; set; }
        public virtual DbSet<PermissionRequestSignature> PermissionRequestSignatures { get; set; }
        public virtual DbSet<PermissionRequest> PermissionRequests { get; set; }
        public virtual DbSet<SecurityUserEmployee> SecurityUserEmployees { get; set; }
        public virtual DbSet<SecurityUser> SecurityUsers { get; set; }
        public virtual DbSet<WfCostCenter> WfCostCenters { get; set; }
        public virtual DbSet<WF_EmployeesExperiences> WfEmployeesExperiences { get; set; }
        public virtual DbSet<WF_Keeping> WfKeepings { get; set; }
        public virtual DbSet<WF_NewHireRequestCondition> WfNewHireRequestConditions { get; set; }
        public virtual DbSet<WF_NewHireRequestFile> WfNewHireRequestFiles { get; set; }
        public virtual DbSet<WF_NewHireRequestSignature> WfNewHireRequestSignatures { get; set; }
        public virtual DbSet<WF_NewHireRequest> WfNewHireRequests { get; set; }
        public virtual DbSet<WF_SalaryDetail> WfSalaryDetails { get; set; }
        public virtual DbSet<WfMasterRequest> WfMasterRequests { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // IsConfigured is true once a provider was set through the options, so those options
            // take precedence over AppConfiguration.
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(new AppConfiguration().sqlConnectionString);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Registers every IEntityTypeConfiguration class in this assembly, such as the
            // Academic ones. A new configuration class takes effect without edits here, and its
            // entity joins the model even without a DbSet above.
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(WorkflowContext).Assembly);
        }
    }
}
