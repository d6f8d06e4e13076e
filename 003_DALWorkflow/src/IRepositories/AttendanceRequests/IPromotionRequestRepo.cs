/*
 * Declares the promotion request contract keyed by long, using the PromotionRequest entity from
 * the financial requests namespace. It covers paged search, reads, add/edit/remove, cancellation
 * and signature saving, plus salary details, promotion conditions and position conditions.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.Entities.BasicData;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface IPromotionRequestRepo
    {
        /// <summary>
        /// To get all valid promotion requests based on the sent search parameters
        /// </summary>
        /// <param name="search">The search parameters, it is of type RequestSearchModel</param>
        /// <returns>List of PromotionRequest</returns>
        PagingResult<PromotionRequest> GetAll(RequestSearchModel search);
        PromotionRequest GetById(long id);
        PromotionRequest GetDetails(long id);
        PromotionRequest GetWithOutSigById(long id);
		void SetBaseRequestCanceled(long promotionRequestId);
		void Add(PromotionRequest entity);
        void Edit(PromotionRequest entity);
        void Remove(PromotionRequest entity);
        List<PromotionRequest> GetEmployeePromotionRequests(int employeeId);
        void SaveRequestSignatures(PromotionRequest entity);
        bool TrackCanceledExist(long requestCode);
        /// <summary>
        /// Takes an int request code, while GetById takes a long id.
        /// </summary>
        List<PromotionRequestDetail> GetEmpSalaryDetails(int promotionRequestCode);
        /// <summary>
        /// The code is nullable, so this can be called without a specific request code.
        /// </summary>
        List<PromotionRequestCondition> GetPromotionRequestConditions(int? promotionRequestCode);
        /// <summary>
        /// Takes a list of int condition codes and a position code string, and returns the
        /// PositionCondition rows for that pair of inputs.
        /// </summary>
        List<PositionCondition> GetPositionCondition(List<int> promotionRequestConditionLst,string positionCode);
    }
}
