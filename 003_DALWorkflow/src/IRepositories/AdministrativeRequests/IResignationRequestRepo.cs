/*
 * Declares the data-access contract for resignation requests keyed by int: paged search through
 * RequestSearchModel, single-record reads, add/edit/remove, signature saving, cancellation by
 * request code, and checks run against a request before it is saved.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IResignationRequestRepo
    {
        PagingResult<ResignationRequest> GetAll(RequestSearchModel search);
        ResignationRequest GetById(int id);
        ResignationRequest GetDetails(int id);
        ResignationRequest GetWithOutSigById(int id);
        void SetBaseRequestCanceled(int resignationRequestCode);
        void Add(ResignationRequest entity);
        void Edit(ResignationRequest entity);
        void Remove(ResignationRequest entity);
        void SaveRequestSignatures(ResignationRequest entity);
        bool TrackCanceledExist(int requestCode);
        /// <summary>
        /// The duplicate and pending checks return an int while CheckLastRequestInCurrentMonth
        /// returns bool; each of the three takes the whole entity rather than an id.
        /// </summary>
        int CheckDuplicateResignationRequest(ResignationRequest entity);
        int CheckHavePendeningReqest(ResignationRequest entity);
        bool CheckLastRequestInCurrentMonth(ResignationRequest entity);

    }
}
