/*
 * Declares the operations shared by the master request types. It reads a request type and adds,
 * edits and removes WfMasterRequest entities along with their signatures and conditions. It stores
 * and reads attachments as single files or lists, and builds and sends email and mobile
 * notification templates.
 */
using System.Collections.Generic;
using System.Net.Mail;
using System.Threading.Tasks;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.MasterRequest.Dto;

namespace BLL.Workflow._IAppServices
{
    /// <summary>
    /// Shared master request operations (MasterRequestsAppService, all partial files).
    /// </summary>
    public interface IMasterRequestsAppService : ILogData
    {
        WfRequestTypeDto GetRequestTypeById(int id);
        /// <summary>
        /// Add and Edit return the entity rather than a DTO and must assign the out employee list;
        /// cantAddOtherReqWhenHavePending stays false unless the caller passes true.
        /// </summary>
        WfMasterRequest Add(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses, bool cantAddOtherReqWhenHavePending = false);
        WfMasterRequest Edit(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses, bool cantAddOtherReqWhenHavePending = false);
        Task Remove(WfMasterRequest entity, int actionBy);
        /// <summary>
        /// Returns one employee list and assigns a second through the out parameter; assignmentCode
        /// and hirarchyCode are optional.
        /// </summary>
        List<EmployeeDto> SaveRequestSignatures(WfMasterRequest entity, bool isAdd, out List<EmployeeDto> lstMailAddresses, int? assignmentCode = null, string hirarchyCode = "");
        List<MasterRequestsConditionDto> GetMasterRequestsCondition(int? masterRequestCode);
        Task SaveMasterRequestsCondition(WfMasterRequestDto entity);
        List<WfMasterRequestsSignatureFilesDto> GetMasterRequestsSignatureFiles(int materRequestCode);
        Task SaveAttachment(WfMasterRequestDto model);
        /// <summary>
        /// Takes the DTO and an _isAzureWorked flag and returns a WfMasterRequestDto.
        /// </summary>
        Task<WfMasterRequestDto> GetAttachment(WfMasterRequestDto masterRequestDto, bool _isAzureWorked);
        Task RemoveAttachment(WfMasterRequest entity);
        Task SaveAttachmentListFiles(WfMasterRequestDto model);
        Task GetAttachmentListFiles(WfMasterRequestDto masterRequestDto);
        Task GetAttachmentAzureListFiles(List<WfMasterRequestsFileDto> wfMasterRequestsFile, int requestTypeCode, int? MasterRequestCode);
        Task RemoveAttachmentListFiles(WfMasterRequest entity);
        bool CheckToSendEmail(int requestTypeCode);
        /// <summary>
        /// templateStatus defaults to NotificationTypes.New cast to byte and attachments to null,
        /// so a call that omits them uses NotificationTypes.New.
        /// </summary>
        void checkAndSendEmail(WfMasterRequestDto masterRequest, List<EmployeeDto> lstMailAddresses, int actionBy, byte templateStatus = (byte)NotificationTypes.New, List<Attachment> attachments = null);
        MobileNotificationTemplateDto GetNotificationTemplate(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto);
        EmailTemplateDto GetEmailTemplate(WfMasterRequestDto masterRequest, byte templateStatus, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null);
    }
}
