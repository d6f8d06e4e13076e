/*
 * Declares the master request signature service. It reads a request and its signatures, pages a
 * user's signatures and lists request history. It also cancels a request, checks for signatures
 * already done, saves a signature and reads the previous one.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices
{
    public interface IMasterRequestsSignatureAppService : ILogData, ISendMailData
    {
        WfMasterRequestDto GetRequestById(int masterRequestCode);
        WfMasterRequestsSignatureDto GetSignatureById(int masterRequestSignatureCode);
        Task<List<WfMasterRequestsSignatureDto>> GetMasterRequestsSignatures(int id);
        List<WfMasterRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto);
        PagingResult<WfMasterRequestsSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto);
        /// <summary>
        /// Returns nothing and must assign the out EmployeeDto list.
        /// </summary>
        void CancelRequest(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses);
        bool CheckHaveAnySignatureDone(int masterRequestCode);
        Task<int> SaveSignature(WfMasterRequestsSignatureDto dto);
        WfMasterRequestsSignatureDto GetPrevSignatureById(int masterRequestCode);
    }
}
