/*
 * A disposable contract for security user lookups: users and user types by id, user ids by
 * employee code, users by group and location, and mobile tokens.
 */
using DAL.Workflow.Models;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories
{
    public interface ISecurityUserRepo<TSecurityUser> : IDisposable
    {
        SecurityUser GetById(int userCode);

        UserType GetUserTypeById(int userTypeCode);

        List<UserType> GetUserTypesByIdsList(List<int> userTypeCodes);


        /// <summary>
        /// Returns null when no user id is given back, so callers must check before use.
        /// </summary>
        int? GetUserIdByEmployeeCode(int employeeCode);

        List<SecurityUser> FindUsersByGroup(int locationCode, int userCode, bool isLocationManadatory, int? groupCode);

        /// <summary>
        /// Same lookup as above, with a caller-supplied connection string.
        /// </summary>
        int? GetUserIdByEmployeeCode(int employeeCode, string conn);

        SecurityUser GetSecurityUserByType(int userTypeCode);

        List<int> GetUsersFromMobileToken(List<int> userIdz);

        /// <summary>
        /// Returns a list, as one user may have several tokens.
        /// </summary>
        List<string> GetUserFcmToken(int userId);
    }
}
