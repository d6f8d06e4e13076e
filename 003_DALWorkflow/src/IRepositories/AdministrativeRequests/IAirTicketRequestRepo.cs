/*
 * Declares access to air ticket requests. Unlike most sibling repos, every read and write here
 * uses WF_AirTicketRequest itself rather than WfMasterRequest. Besides CRUD, it covers
 * cancellation tracking, duplicate and voucher checks, signature saving and per-employee lookups.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IAirTicketRequestRepo
    {
        PagingResult<WF_AirTicketRequest> GetAll(RequestSearchModel search);

        WF_AirTicketRequest GetById(int id);
        WF_AirTicketRequest GetDetails(int id);
        WF_AirTicketRequest GetWithOutSigById(int id);
        /// <summary>
        /// Marks the base request as canceled.
        /// </summary>
        void SetBaseRequestCanceled(int airTicketRequestCode);
        void Add(WF_AirTicketRequest entity);
        void Edit(WF_AirTicketRequest entity);

        void Remove(WF_AirTicketRequest entity);

        /// <summary>
        /// Takes the whole request entity, so the signatures to save are derived from it rather
        /// than passed separately.
        /// </summary>
        void SaveRequestSignatures(WF_AirTicketRequest entity);

        bool TrackCanceledExist(int requestCode);

        /// <summary>
        /// Receives the full candidate entity and returns a bool.
        /// </summary>
        bool CheckDuplicateAirTicketRequest(WF_AirTicketRequest entity);

        /// <summary>
        /// Month is a byte while year is an int, so callers must narrow the month value when
        /// calling.
        /// </summary>
        SaveAirTicket GetSaveAirTicketForEmployee(int employeeCode,int year,byte month);
        bool CheckRequestIsVoucher(int requestCode);

        /// <summary>
        /// Returns a nullable int, so callers must handle a null result for an employee code.
        /// </summary>
        int? GetAirlineEmplyee(int employeeCode);
    }
}
