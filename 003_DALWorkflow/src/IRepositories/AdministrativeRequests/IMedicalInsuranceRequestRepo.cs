/*
 * Declares access to medical insurance requests. Reads return WfMasterRequest, a status lookup
 * list is provided, and writes go through MedicalInsuranceRequest while removal takes the master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IMedicalInsuranceRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        List<MedicalInsuranceRequestStatus> GetMedicalInsuranceRequestStatus();
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// Returns detail rows for one employee and request type code. ExecludedMasterRequestCode
        /// is optional and defaults to null.
        /// </summary>
        List<MedicalInsuranceRequest> GetEmployeeMedicalInsuranceRequestsNotRefused(int employeeCode, int requestTypeCode, int? ExecludedMasterRequestCode = null);
        void Add(MedicalInsuranceRequest entity);
        void Edit(MedicalInsuranceRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
