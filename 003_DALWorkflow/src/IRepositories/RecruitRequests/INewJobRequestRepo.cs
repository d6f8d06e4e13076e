/*
 * Describes storage for WF_NewJobRequest entries read back as WfMasterRequest objects, with
 * condition queries linking a request to Condition records.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface INewJobRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetByIdTrial(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(WF_NewJobRequest entity);
        void Edit(WF_NewJobRequest entity);
        void UpdateRequestSectionCode(WF_NewJobRequest entity);
        void Remove(WfMasterRequest entity);
        List<WF_NewJobRequestCondition> GetRequestCondition(int masterRequestCode);
        /// <summary>
        /// Takes a list of integer condition codes and returns Condition objects from the BasicData
        /// entities.
        /// </summary>
        List<Condition> GetConditionsNotInRequestCondition(List<int> conditionCodes);
    }
}
