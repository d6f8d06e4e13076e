/*
 * Declares access to residence requests on top of IMasterRequestCommonRepo, adding Add and Edit
 * for ResidenceRequest. It also offers employee, division and extended-employee lookups, plus
 * earlier master request signature files.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DALTATO.ArchitectureBase.IRepositories;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IResidenceRequestRepo :IMasterRequestCommonRepo
    {
        void Add(ResidenceRequest entity);

        void Edit(ResidenceRequest entity);

        /// <summary>
        /// Returns nullable int codes for one residence type.
        /// </summary>
        List<int?> GetRequestEmployeeCodes(int residenceTypeCode);

        /// <summary>
        /// divisionCode is a string, and the HR status codes are a list of nullable ints.
        /// </summary>
        List<Employee> GetEmployees(int userCode, string divisionCode, List<int?> hRStatusCodeList);

        List<Division> GetDivisions(List<string> divisionCodes);

        /// <summary>
        /// Returns IQueryable, so callers can add filters before the query runs, and nothing
        /// executes until it is enumerated.
        /// </summary>
        IQueryable<EmployeesExtend> GetEmployeeExtend();

        /// <summary>
        /// stepNumber is nullable. Note the parameter spelling materRequestCode when calling by
        /// name.
        /// </summary>
        List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber);
    }
}
