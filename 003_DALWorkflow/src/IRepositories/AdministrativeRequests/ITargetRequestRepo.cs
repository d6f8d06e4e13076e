/*
 * Declares the target request contract over WfMasterRequest keyed by int: paged search, reads,
 * add/edit/remove, plus lookups for achievement statuses and for an employee's measure category
 * codes.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface ITargetRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(WfMasterRequest entity);
        void Edit(WfMasterRequest entity);
        void Remove(WfMasterRequest entity);
        List<TargetAchievementStatus> GetAchievementStatus();
        List<int> GetMeasureCategoryCodesByEmployee(int employeeCode);
        /// <summary>
        /// Updates from a collection of TargetRequest rows rather than from a WfMasterRequest,
        /// which is what Add and Edit take.
        /// </summary>
        void UpdateTargetRequest(ICollection<TargetRequest> targetRequestNavigations);
    }
}
