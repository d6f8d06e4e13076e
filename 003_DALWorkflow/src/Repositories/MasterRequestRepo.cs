/*
 * Adds EF Core eager-loading paths to a query of request signatures, choosing them by the request
 * type held in the search model. Each branch loads the typed detail navigation of the signature's
 * master request, along with the lookup rows that detail points to. It then loads the same data
 * again through the master request's parent request. The helper only composes the query and runs
 * nothing against the database; the includes take effect when the caller enumerates the returned
 * IQueryable. A type with no branch gets the query back without any added paths.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using Dapper;
using Entities = DAL.Workflow.Entities;

namespace DAL.Workflow.Repositories
{
    public partial class MasterRequestRepo : IMasterRequestRepo<WfMasterRequest>, IDisposable
    {
        /// <summary>
        /// Static and stateless, so it relies on no repository field. The caller passes in an
        /// already filtered query and must keep the returned value. Include returns a new query
        /// rather than changing the source, and reassigning the parameter here has no effect
        /// outside the method.
        /// </summary>
        private static IQueryable<WfMasterRequestsSignature> GetBusinessRequest(RequestSearchModel searchModel, IQueryable<WfMasterRequestsSignature> quarableSig)
        {
            // SrchRequestType is a plain int, so each case casts a BusinessRequest member to int.
            // A value that matches no member, such as an unset 0, falls through to the default
            // branch.
            switch (searchModel.SrchRequestType)
            {
                // Every chain restarts from Include(p => p.MasterRequestCodeNavigation) because a
                // ThenInclude chain follows a single path. EF Core merges repeated Include calls
                // on the same navigation into one join, so restarting does not load the master
                // request twice. Parent paths go through ParentRequestNavigation, which gives a
                // follow-up request its original's detail rows.
                case (int)BusinessRequest.GeneralRequest:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.GeneralsRequestNavigations).ThenInclude(p => p.GeneralRequestTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.GeneralsRequestNavigations).ThenInclude(p => p.GeneralRequestTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.Vehicles:
                    // The vehicle detail has two lookups, direction and vehicle type, and each
                    // needs its own chain. Two chains for the master plus two for the parent give
                    // four paths in all.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.DirectionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.VehicleTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.DirectionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.VehicleTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.JobOffer:
                    // Unlike the collection branches, this one has no lookup beyond the detail
                    // itself, so a single path per side is enough: one for the master and one for
                    // the parent.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.JobOfferRequest).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.JobOfferRequest).AsQueryable();
                    break;
                case (int)BusinessRequest.Maintenance:
                    // The maintenance type lookup is loaded for both the master's details and the
                    // parent's details, so either side can show the type without a further query.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.MaintenancesRequestNavigations).ThenInclude(p => p.WFMaintenanceTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.MaintenancesRequestNavigations).ThenInclude(p => p.WFMaintenanceTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.BackToWork:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.BackToWorkRequest).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.BackToWorkRequest).AsQueryable();
                    break;
                case (int)BusinessRequest.ChangeData:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ChangeEmployeeDataRequest).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.ChangeEmployeeDataRequest).AsQueryable();
                    break;
                case (int)BusinessRequest.letters:
                    // The letter detail carries two lookups, letter type and authority, so it
                    // needs four chains. The parent chains list authority before letter type,
                    // which does not matter because EF Core applies include paths regardless of
                    // their order.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.letterTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.AuthorityCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.AuthorityCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.letterTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.MedicalInquiry:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.MedicalInquiryRequest).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.MedicalInquiryRequest).AsQueryable();
                    break;
                case (int)BusinessRequest.PrintCard:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.PrintBusinessCardRequest).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.PrintBusinessCardRequest).AsQueryable();
                    break;
                case (int)BusinessRequest.ResidenceRequest:
                    // Besides the residence detail and its type lookup, this branch also loads the
                    // master request's employee with EmployeesExtend. That employee path is added
                    // only for the master request, not for the parent, so code that reads it
                    // through ParentRequestNavigation gets nothing loaded.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ResidenceRequestNavigations).ThenInclude(p => p.ResidenceTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation).ThenInclude(p => p.EmployeesExtend).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.ResidenceRequestNavigations).ThenInclude(p => p.ResidenceTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.BonusesRequest:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.BonusesRequestNavigations).ThenInclude(p => p.BonusTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.BonusesRequestNavigations).ThenInclude(p => p.BonusTypeCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.FinancialPaymentHrRequests:
                    // The chain that stops at FinancialPaymentHrRequestDetails and the one that
                    // continues to CostCenterCodeNavigation share a prefix. EF Core includes every
                    // navigation along a path, so the details are loaded once and the cost center
                    // is reached through them, on both the master and the parent side.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).ThenInclude(p => p.CostCenterCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).ThenInclude(p => p.CostCenterCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.FinancialPaymentRequest:
                    // The payment type and the cost center hang directly off the payment request
                    // rather than off a detail row. Each of them gets one chain per side, four in
                    // all.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.FinancialPaymentTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.CostCenterCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.FinancialPaymentTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.CostCenterCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.NewJobRequest:
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.NewJobRequestNavigations).ThenInclude(p => p.LevelCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.NewJobRequestNavigations).ThenInclude(p => p.LevelCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.TransferRequest:
                    // Four lookups on the transfer detail cover old and new department and old and
                    // new division, loaded for master and parent, which makes eight paths. In EF
                    // Core's default single-query mode, each extra collection path widens the
                    // joined result set.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDepartmentCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDepartmentCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDivisionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDivisionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDepartmentCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDepartmentCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDivisionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDivisionCodeNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.AssignmentRequests:
                    // Five lookups on the assignment detail cover general type, section, contract,
                    // basis and currency. Loaded on both sides they make ten paths, the most of
                    // any branch, so the remarks about result size on the transfer branch apply
                    // here most of all.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.SectionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.BasisNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.CurrencyNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.SectionCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.BasisNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.AssignmentRequestNavigations).ThenInclude(p => p.CurrencyNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.RenewContractRequest:
                    // Only the contract lookup is needed for renewals, loaded once for the master
                    // and once for the parent.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.RenewContractRequestNavigations).ThenInclude(p => p.ContractNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.RenewContractRequestNavigations).ThenInclude(p => p.ContractNavigation).AsQueryable();
                    break;
                case (int)BusinessRequest.HousingEmployeeRequest:
                    // The housing detail is loaded without any lookup navigation.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.HousingEmployeeRequestNavigations).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.HousingEmployeeRequestNavigations).AsQueryable();
                    break;
                case (int)BusinessRequest.SocialCareRequest:
                    // Social care details are loaded with their type lookup on both sides,
                    // matching the two-path pattern of the bonus and new-job branches.
                    quarableSig = quarableSig.Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.SocialCareRequestNavigations).ThenInclude(p => p.SocialCareTypeCodeNavigation).Include(p => p.MasterRequestCodeNavigation).ThenInclude(p => p.ParentRequestNavigation).ThenInclude(p => p.SocialCareRequestNavigations).ThenInclude(p => p.SocialCareTypeCodeNavigation).AsQueryable();
                    break;
                // Here not even MasterRequestCodeNavigation is included, so the master request of
                // each signature is loaded only if the caller added it or lazy loading fetches it.
                default:
                    break;
            }
            // The result is still an unexecuted query, so the caller can keep adding filters,
            // ordering or paging before it runs.
            return quarableSig;
        }
    }
}
