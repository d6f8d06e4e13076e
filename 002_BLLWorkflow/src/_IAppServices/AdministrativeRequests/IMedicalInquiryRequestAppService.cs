/*
 * Declares the medical inquiry request service over WfMasterRequestDto: paged search, synchronous
 * reads, add, edit and an async remove.
 */
using System.Threading.Tasks;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IMedicalInquiryRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// Add and Edit return an int and take no out list of EmployeeDto.
        /// </summary>
        int Add(WfMasterRequestDto model);
        int Edit(WfMasterRequestDto model);
        Task<int> Remove(int id, int actionBy);
    }
}
