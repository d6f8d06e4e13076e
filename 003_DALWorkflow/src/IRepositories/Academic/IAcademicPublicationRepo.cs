/*
 * Declares the data-access contract for publication requests. Reads return WfMasterRequest, either
 * paged through RequestSearchModel or by int id. Writes go through the Academic_Publication detail
 * entity, while Remove takes the WfMasterRequest master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicPublicationRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// The publication type here is a plain int filter applied on top of the paged search.
        /// </summary>
        PagingResult<WfMasterRequest> GetByPublicationType(RequestSearchModel search,int publicationType);
        List<WfMasterRequest> GetApprovedPublicationRequestByEmpCode(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// Takes a PublicationType value rather than the int used by GetByPublicationType, and
        /// returns a count for one employee.
        /// </summary>
        int GetPublicationsCountByPublicationType(int employeeCode, PublicationType publicationType);
        /// <summary>
        /// Returns a double, so fractional impact factors add up without rounding.
        /// </summary>
        double GetSumImpactFactor(int employeeCode);
        void Add(Academic_Publication entity);
        void Edit(Academic_Publication entity);
        void Remove(WfMasterRequest entity);
    }
}
