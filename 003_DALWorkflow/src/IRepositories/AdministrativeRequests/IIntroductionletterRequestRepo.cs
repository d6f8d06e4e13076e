/*
 * Declares access to introduction letter requests. It provides paged and id-based reads as
 * WfMasterRequest, writes through IntroductionletterRequest, and removal through the master. It
 * also offers lookups for letter types and authorities, plus a duplicate-check query.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IIntroductionletterRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(IntroductionletterRequest entity);
        void Edit(IntroductionletterRequest entity);
        void Remove(WfMasterRequest entity);
        /// <summary>
        /// Note the lower-case l in GetletterTypes when calling it.
        /// </summary>
        List<LetterType> GetletterTypes();
        List<LetterAuthority> GetLetterAuthorities();
        /// <summary>
        /// Returns the matching requests as a list rather than a bool. requestDate is nullable, and
        /// ExecludedMasterRequestCode is optional with a null default.
        /// </summary>
        List<WfMasterRequest> CheckValidateDuplicateRequest(int employeeCode, int letterTypeCode, DateTime? requestDate, int? ExecludedMasterRequestCode = null);
    }
}
