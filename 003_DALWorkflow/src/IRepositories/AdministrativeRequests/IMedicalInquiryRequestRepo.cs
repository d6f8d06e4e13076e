/*
 * Declares access to medical inquiry requests. Reads return WfMasterRequest, and writes go through
 * MedicalInquiryRequest with removal through the master. Two bool checks validate the request date
 * before saving.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IMedicalInquiryRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(MedicalInquiryRequest entity);
        void Edit(MedicalInquiryRequest entity);
        void Remove(WfMasterRequest entity);
        /// <summary>
        /// ExecludedMasterRequestCode is optional and defaults to null.
        /// </summary>
        bool CheckValidateNumberOfRequestedPerMonth(int employeeCode, DateTime requestDate, int? ExecludedMasterRequestCode = null);
        /// <summary>
        /// fromDate is required and toDate is nullable, so a request may have no end date.
        /// </summary>
        bool CheckValidateRequestDateDependentOnFinancialEffectsMonth(DateTime fromDate, DateTime? toDate);
    }
}
