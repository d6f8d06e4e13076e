/*
 * Declares the finger area service: adding and editing check-point logs for an acting user, and
 * listing employee finger points by section or outside the area by date.
 */
using System;
using System.Collections.Generic;
using Models.Workflow;

namespace BLL.Workflow._IAppServices
{
    public interface IFingerAreaAppService : ILogData
    {
        FingerAreaDto AddFingerAreaCheckPointLog(FingerAreaCheckPointLogDto dto, int actionBy);
        List<EmployeeFingerAreaPointDto> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode);
        List<EmployeeFingerAreaPointDto> GetEmployeeFingerPrintOutSideArea(int? employeeCode, DateTime? srchDate);
        bool EditFingerAreaCheckPointLog(FingerAreaCheckPointLogDto dto, int actionBy);
    }
}
