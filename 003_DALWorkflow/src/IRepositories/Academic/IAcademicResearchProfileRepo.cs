/*
 * Declares access to research profile requests. Paged and id-based reads return WfMasterRequest,
 * and Add and Edit take the Academic_ResearchProfile detail while Remove takes the master. Two
 * members query one employee's earlier requests so callers can check them before saving.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicResearchProfileRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// researchProfileTypeCode narrows the paged search to a single research profile type.
        /// </summary>
        PagingResult<WfMasterRequest> GetByReserchType(RequestSearchModel search, int researchProfileTypeCode);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// Returns detail rows, not master requests. The trailing ExecludedMasterRequestCode is
        /// optional and defaults to null.
        /// </summary>
        List<Academic_ResearchProfile> GetEmployeeAcademicResearchProfileRequests(int employeeCode,int researchProfileTypeCode,DateTime requestDate, int? ExecludedMasterRequestCode = null);
        /// <summary>
        /// masterRequestCode, employeeCode and requestDate are nullable, while requestTypeCode and
        /// researchProfileTypeCode must be supplied.
        /// </summary>
        bool CheckDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate, int researchProfileTypeCode);
        void Add(Academic_ResearchProfile entity);
        void Edit(Academic_ResearchProfile entity);
        void Remove(WfMasterRequest entity);
    }
}
