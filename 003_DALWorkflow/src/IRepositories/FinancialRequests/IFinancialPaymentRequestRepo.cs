/*
 * Extends IMasterRequestCommonRepo for FinancialPaymentRequest entries with writes, a
 * duplicate-check query, cost-center and foundation lookups, and several FinancialPaymentType
 * listings.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using System;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface IFinancialPaymentRequestRepo : IMasterRequestCommonRepo
    {
        void Add(FinancialPaymentRequest entity);
        void Edit(FinancialPaymentRequest entity);
        /// <summary>
        /// Returns an int and takes a nullable masterRequestCode and requestDate, so callers may
        /// pass null for either.
        /// </summary>
        int ValidateDuplicateRequestByType(int? masterRequestCode, int employeeCode, DateTime? requestDate, int financialPaymentTypeCode);

        List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode,  int? stepNumber);
        List<WfCostCenter> GetCostCenterEmployee();
        List<FinancialPaymentType> GetFinancialPaymentTypeRelated();
        Foundation GetEmployeeFoundation(int employeeCode);
        List<FinancialPaymentType> GetFinancialPaymentTypeRelatedForHr();
        List<FinancialPaymentType> GetFinancialPaymentType();
    }
}
