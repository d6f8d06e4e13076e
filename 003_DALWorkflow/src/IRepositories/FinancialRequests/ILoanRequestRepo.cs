/*
 * Describes storage for loan requests keyed by long ids: a paged search, three single-request
 * reads, writes, signature saving, cancellation, and a group of counting and check queries taking
 * employee, date and request ids.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface ILoanRequestRepo
    {
        PagingResult<LoanRequest> GetAll(RequestSearchModel search);
        LoanRequest GetById(long id);
        LoanRequest GetDetails(long id);
        LoanRequest GetWithOutSigById(long id);

        void SetBaseRequestCanceled(long loanRequestId);

        void Add(LoanRequest entity);
        void Edit(LoanRequest entity);
        void Remove(LoanRequest entity);

        List<LoanRequest> GetEmployeeLoanRequests(int employeeId);
        void SaveRequestSignatures(LoanRequest entity);

        //validations
        int GetEmployeeLoanMonthlyRequestPerMonth   (int employeeId, DateTime requestDate, long? loanRequestId);
        /// <summary>
        /// Like the query above it, each of these counts takes a nullable loanRequestId, so callers
        /// may pass null or an existing request id.
        /// </summary>
        int GetEmployeeLoanMonthlyRequestPerYear    (int employeeId, DateTime requestDate, long? loanRequestId);
        int GetEmployeeLoanAnnualRequestPerYear     (int employeeId, DateTime requestDate, long? loanRequestId);
        int GetGuaranteeLoanAnnualCountPerYear      (int guaranteeId);
        /// <summary>
        /// Returns a bool, and its nullable loanRequestId comes first, unlike in the count queries
        /// above.
        /// </summary>
        bool EmployeeIsGuarantee                    (long? loanRequestId, int employeeId, DateTime requestDate);
        bool TrackCanceledExist(long requestCode);
    }
}
