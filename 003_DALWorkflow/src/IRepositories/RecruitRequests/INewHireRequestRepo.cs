/*
 * Describes storage for WF_NewHireRequest entries keyed by int ids: a paged search, three reads,
 * writes, signature saving, cancellation and a check query.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;


namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface INewHireRequestRepo
    {
        PagingResult<WF_NewHireRequest> GetAll(RequestSearchModel search);
        WF_NewHireRequest GetById(int id);
        WF_NewHireRequest GetDetails(int id);
        WF_NewHireRequest GetWithOutSigById(int id);

        void SetBaseRequestCanceled(int newHireRequestCode);

        void Add(WF_NewHireRequest entity);
        void Edit(WF_NewHireRequest entity);
        /// <summary>
        /// Removal takes only the int request code, not the entity as in Add and Edit.
        /// </summary>
        void Remove(int requestCode);
        void SaveRequestSignatures(WF_NewHireRequest entity);
        bool TrackCanceledExist(int requestCode);
    }
}
