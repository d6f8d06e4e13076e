/*
 * A disposable contract for finger-print area data: listing areas, reading and writing checkpoint
 * logs, finding an employee's allowed area points and prints outside them, and registering mobile
 * device ids per security user.
 */
using DAL.Workflow.Models;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories
{
    public interface IFingerAreaRepo : IDisposable
    {
        List<FingerAreaModel> GetFingerArea();
        bool EditFingerAreaCheckPointLogModel(FingerAreaCheckPointLogModel model);
        /// <summary>
        /// Adding a log returns an int, while editing returns a bool.
        /// </summary>
        int AddFingerAreaCheckPointLogModel(FingerAreaCheckPointLogModel model);
        List<EmployeeFingerAreaPointgModel> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode);
        List<EmployeeFingerAreaPointgModel> GetEmployeeFingerPrintOutSideArea(int? employeeCode, DateTime? srchDate);
        List<int?> EmployeeFingerArea(int employeeCode);
        MobileDeviceModel GetMobileDeviceBySecurityUserCode(int securityUserCode);
        void SaveMobileDeviceId(MobileDeviceModel mobileDevice);
        bool MobileDeviceIsExist(string deviceId);
    }
}
