/*
 * Describes storage for time-sheet request details read back as WfMasterRequest objects; Add and
 * Edit take whole collections of TimeSheetRequestDetail, while Remove takes the master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface ITimeSheetRequestDetailRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(ICollection<TimeSheetRequestDetail> entityList);
        void Edit(ICollection<TimeSheetRequestDetail> entityList);
        void Remove(WfMasterRequest entity);
        List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId);
        /// <summary>
        /// Returns MonthlyEffectType entries and takes no arguments, unlike the request-specific
        /// reads above.
        /// </summary>
        List<MonthlyEffectType> GetAllMonthlyEffectType();
    }
}
