/*
 * Extends IMasterRequestCommonRepo for SocialCareRequest entries with writes and three queries
 * keyed by employee, social care type, year or booking dates.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using System;

namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface ISocialCareRequestRepo : IMasterRequestCommonRepo
    {

        void Add(SocialCareRequest entity);
        void Edit(SocialCareRequest entity);
        int ValidateDuplicateRequestByType(int? masterRequestCode, int employeeCode, int SocialCareTypeCode , int requestYear);
        /// <summary>
        /// Returns a double, and masterRequestCode is nullable, so callers may pass null.
        /// </summary>
        double GetRequestSumCostForEmployee(int employeeCode, int? masterRequestCode,int socialCareTypeCode, int year);
        int ValidateDuplicateRequestInBookingDate(int? masterRequestCode, int employeeCode, DateTime startBookingDate, DateTime endBookingDate, int socialCareTypeCode);
    }
}
