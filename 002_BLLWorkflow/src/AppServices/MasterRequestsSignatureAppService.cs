/*
 * Handles the signature side of workflow master requests: reading a request and its signature
 * rows, paging one user's signatures, cancelling an employee request, and saving one approver's
 * decision. CancelRequest and SaveSignature follow the same order. They check the request against
 * stored data, stage changes on the shared unit of work, and call Commit once. Only after that do
 * they send e-mail and, where mobile applies, a Firebase push. SaveSignature also stores any
 * attachments and, on approval, writes approver-supplied fields through UpdateRequest before the
 * Commit. Template, mailing-list and employee-lookup helpers used here are inherited from
 * MasterRequestsAppService, which is built with the same unit of work and mapper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.Resource;
using DALTATO.Dapper;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow.AppServices
{
    /// <summary>
    /// Adds the signature operations to the base request service. Both classes act on one
    /// IUnitOfWork instance, so changes staged here and in base helpers are saved by the same
    /// Commit.
    /// </summary>
    public class MasterRequestsSignatureAppService : MasterRequestsAppService, IMasterRequestsSignatureAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        /// <summary>
        /// Keeps its own references to the unit of work and mapper it passes to the base
        /// constructor. Repository calls made here and in inherited helpers therefore work on the
        /// same objects.
        /// </summary>
        public MasterRequestsSignatureAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        /// <summary>
        /// Declared with new, so it hides the base GetRequestById rather than overriding it. A
        /// caller holding this object through a base-typed reference gets the base version.
        /// </summary>
        public new WfMasterRequestDto GetRequestById(int masterRequestCode)
        {
            return _mapper.Map<WfMasterRequestDto>(_unitOfWork.MasterRequestRepo.GetById(masterRequestCode));
        }

        /// <summary>
        /// Maps one stored signature row to its DTO. validateSaveSignature uses it to read the
        /// row's Turn and UserCode before a decision is saved.
        /// </summary>
        public WfMasterRequestsSignatureDto GetSignatureById(int masterRequestSignatureCode)
        {
            return _mapper.Map<WfMasterRequestsSignatureDto>(_unitOfWork.MasterRequestRepo.GetSignatureById(masterRequestSignatureCode));
        }

        /// <summary>
        /// Loads the signature rows of request id and fills in the signer's picture on each one.
        /// The WFWorkedAzure config value picks the source: Azure storage when it converts to true,
        /// the non-Azure helper otherwise. Convert.ToBoolean reads a null value as false; a string
        /// must read as True or False in any letter case, or it throws FormatException.
        /// </summary>
        public async Task<List<WfMasterRequestsSignatureDto>> GetMasterRequestsSignatures(int id)
        {
            var result = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(id);

            var confValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
            var _isAzureWorked = Convert.ToBoolean(confValue);
            // The employee code is turned into a string, and that string is the key for both image
            // lookups. The image is written onto each row's UserCodeNavigation before mapping.
            await result.ForEachAsync(async x =>
            {
                x.UserCodeNavigation.UserImage = _isAzureWorked
                    ? await GetImagesUserAzure(x.UserCodeNavigation.EmployeeCode.ToString())
                    : GetImagesUserNotAzure(x.UserCodeNavigation.EmployeeCode.ToString());
            });


            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // Mapping runs after the images have been set on the loaded rows, so the DTO list is
            // built from the updated rows.
            return _mapper.Map<List<WfMasterRequestsSignatureDto>>(result);
        }

        /// <summary>
        /// Converts the search DTO into the repository's RequestSearchModel, runs the history query
        /// and maps the matching requests back to DTOs.
        /// </summary>
        public List<WfMasterRequestDto> GetRequestHistory(RequestSearchDto requestSearchDto)
        {
            var vRequestSearchDto = _mapper.Map<RequestSearchModel>(requestSearchDto);
            return _mapper.Map<List<WfMasterRequestDto>>(_unitOfWork.MasterRequestRepo.GetRequestHistory(vRequestSearchDto));
        }

        /// <summary>
        /// Returns one page of signature rows for the search. An empty page throws
        /// NotExistException instead of returning an empty result, so callers must treat that
        /// exception as "nothing found". Cancel rows are reshaped after mapping.
        /// </summary>
        public PagingResult<WfMasterRequestsSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto)
        {
            var requestSearchDto = _mapper.Map<RequestSearchModel>(searchDto);
            var result = _unitOfWork.MasterRequestRepo.GetPagingMasterRequestSignaturesByUser(requestSearchDto);
            if (result.Count == 0)
                throw new NotExistException(ValidationMessageRes.MsgRequestSignaturesNotExist);

            var vResult = _mapper.Map<PagingResult<WfMasterRequestsSignatureDto>>(result);

            UpdateSearchCancelRequestSigBusiness(searchDto, vResult);
            return vResult;
        }

        /// <summary>
        /// Reshapes cancel rows in a mapped page. A cancel request is a new master row created by
        /// ResetCancelRequest with no detail record of its own. For each such row, the parent
        /// request's detail is moved onto the cancel row. The detail's link back to its master is
        /// then cleared and the parent navigation dropped. The result is that the moved detail no
        /// longer points into the parent that has just been removed from the graph.
        /// </summary>
        private void UpdateSearchCancelRequestSigBusiness(RequestSearchDto search, PagingResult<WfMasterRequestsSignatureDto> pagingResult)
        {
            // Nothing is reshaped when the search targets plain requests or when there are no
            // items to walk.
            if (search.SrchMainType == (int) MainType.Request || pagingResult == null || pagingResult.Items == null)
                return;

            // Only rows whose master request has a non-zero MainType are rewritten; all other rows
            // keep their mapped shape.
            foreach (var item in pagingResult.Items.Where(p => p.MasterRequestCodeNavigation.MainType > 0))
            {
                // The switch uses the search's SrchRequestType, not each row's own type, so every
                // qualifying row is handled as that type. A type with no case leaves the row
                // unchanged. Each case expects ParentRequestNavigation and the matching detail to
                // be loaded; if either is null, a NullReferenceException is thrown.
                switch (search.SrchRequestType)
                {
                    case (int) RequestType.IntroductionLetterRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.IntroductionletterRequest.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.IntroductionletterRequest = item.MasterRequestCodeNavigation.ParentRequestNavigation.IntroductionletterRequest;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.Generals:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.GeneralsRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.GeneralsRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.GeneralsRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.Vehicles:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.VehiclesRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.VehiclesRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.VehiclesRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.Maintenance:
                        // The maintenance detail names its back-reference
                        // WFMasterRequestsCodeNavigation; the steps are otherwise the same as in
                        // the other cases.
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.MaintenancesRequestNavigations.WFMasterRequestsCodeNavigation = null;
                        item.MasterRequestCodeNavigation.MaintenancesRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.MaintenancesRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.BackToWorkRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.BackToWorkRequest.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.BackToWorkRequest = item.MasterRequestCodeNavigation.ParentRequestNavigation.BackToWorkRequest;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.ChangeDataRequest:
                        // Change-data requests carry a list of details, so every element's
                        // back-reference is cleared before the whole list is moved onto the cancel
                        // row.
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.ChangeEmployeeDataRequest.ForEach(p => { p.MasterRequestCodeNavigation = null; });
                        item.MasterRequestCodeNavigation.ChangeEmployeeDataRequest = item.MasterRequestCodeNavigation.ParentRequestNavigation.ChangeEmployeeDataRequest;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.MedicalInquiryRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.MedicalInquiryRequest.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.MedicalInquiryRequest = item.MasterRequestCodeNavigation.ParentRequestNavigation.MedicalInquiryRequest;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.PrintBusinessCardRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.PrintBusinessCardRequest.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.PrintBusinessCardRequest = item.MasterRequestCodeNavigation.ParentRequestNavigation.PrintBusinessCardRequest;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.Residence:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.ResidenceRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.ResidenceRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.ResidenceRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.Bonuses:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.BonusesRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.BonusesRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.BonusesRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.FinancialPaymentHrRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.FinancialPaymentHrRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.FinancialPaymentHrRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.FinancialPaymentHrRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.FinancialPaymentRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.FinancialPaymentRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.FinancialPaymentRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.FinancialPaymentRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.NewJobRequest:
                        // New-job and housing details call their back-reference
                        // MasterRequestsCodeNavigation (plural) instead of
                        // MasterRequestCodeNavigation.
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.NewJobRequestNavigations.MasterRequestsCodeNavigation = null;
                        item.MasterRequestCodeNavigation.NewJobRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.NewJobRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.TransferRequestFromDepartment:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.TransferRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.TransferRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.TransferRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.AssignmentRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.AssignmentRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.AssignmentRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.AssignmentRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                    
                    case (int) RequestType.RenewContractRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.RenewContractRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.RenewContractRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.RenewContractRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;

                    case (int) RequestType.HousingEmployeeRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.HousingEmployeeRequestNavigations.MasterRequestsCodeNavigation = null;
                        item.MasterRequestCodeNavigation.HousingEmployeeRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.HousingEmployeeRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;

                    case (int) RequestType.SocialCareRequest:
                        item.MasterRequestCodeNavigation.ParentRequestNavigation.SocialCareRequestNavigations.MasterRequestCodeNavigation = null;
                        item.MasterRequestCodeNavigation.SocialCareRequestNavigations = item.MasterRequestCodeNavigation.ParentRequestNavigation.SocialCareRequestNavigations;
                        item.MasterRequestCodeNavigation.ParentRequestNavigation = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Cancels a request by adding a new cancel-type master row that points back to the
        /// original. The original is then flagged canceled, the cancel row's signatures are
        /// created, and everything is saved in one Commit. lstMailAddresses is filled by
        /// SaveRequestSignatures with that signature chain's recipients. It is only assigned if no
        /// check throws first.
        /// </summary>
        public void CancelRequest(WfMasterRequestDto dto, out List<EmployeeDto> lstMailAddresses)
        {
            // Hands the service's log data to the unit of work before any change is staged on it.
            _unitOfWork.LogData = LogData;

            // A null MasterRequestCode is looked up as 0 through GetValueOrDefault. The query is
            // for the request without its signatures, and only the first match is used.
            var masterRequestEntity = _unitOfWork.MasterRequestRepo.GetMasterRequestWithOutSigById(dto.MasterRequestCode.GetValueOrDefault()).FirstOrDefault();

            if (masterRequestEntity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);

            // Records whether a cancel already exists for this request. The check below refuses
            // the cancel when DepartmentApproval is not 1, the request is not a plain Request, the
            // caller is not its creator, or a cancel exists. Any one of these gives
            // ConflictException.
            var isRequestHaveCanceled = _unitOfWork.MasterRequestRepo.TrackCanceledExist(dto.MasterRequestCode.GetValueOrDefault());

            //NOT Approved  && Not EmployeeRequest && No Cancel Before
            if (masterRequestEntity.DepartmentApproval != 1|| masterRequestEntity.MainType != (byte)MainType.Request || masterRequestEntity.CreatedBy != dto.CreatedBy || isRequestHaveCanceled)
                throw new ConflictException(WorkflowCommonRes.MsgCantCancelRequest);

            // Builds a separate row instead of changing the stored one. The original request is
            // changed only by SetBaseRequestCanceled, which sets its canceled flag.
            var newCanceledRequest = ResetCancelRequest(dto, masterRequestEntity);

            // Re-Check Request Hijri Date
            if (string.IsNullOrEmpty(dto.RequestDateHijri))
            {
                // Runs only when the caller sent no Hijri request date. The value is converted
                // from the stored Gregorian RequestDate and replaces the Hijri date copied from
                // the entity.
                newCanceledRequest.RequestDateHijri = DateUtilities.ConvertDateToHijri(masterRequestEntity.RequestDate, 0);
            }

            if (string.IsNullOrEmpty(dto.CreationDateHijri))
            {
                // When the caller sent no Hijri creation date, it is converted from
                // dto.CreationDate, the same source ResetCancelRequest already used.
                newCanceledRequest.CreationDateHijri = DateUtilities.ConvertDateToHijri(dto.CreationDate, 0);
            }
            // The mobile flag is only ever raised here. It later decides whether a Firebase push
            // is sent for the cancel.
            if (dto.IsFromMobile)
            {
                newCanceledRequest.IsFromMobile = true;
            }
            // In Send Mail Need Request Type 
            dto.RequestTypeCode = masterRequestEntity.RequestTypeCode;
            // Add Canceled Request
            _unitOfWork.MasterRequestRepo.Add(newCanceledRequest);

            // Update Master Request: IsCanceled = true
            _unitOfWork.MasterRequestRepo.SetBaseRequestCanceled(dto.MasterRequestCode.GetValueOrDefault());

            //------- SIGNATURE SECTION
            SaveRequestSignatures(newCanceledRequest, true, out lstMailAddresses);

            // Transaction 
            _unitOfWork.Commit();

            //------- E-MAIL SECTION
            if (CheckToSendEmail(dto.RequestTypeCode) && SendMailData.IsSendMail)
            {
                // Runs after Commit, so the cancel is already saved when mail goes out.
                // CheckToSendEmail sees the request type that was just copied from the stored
                // request onto the caller's DTO.
                SendMailCancel(dto, lstMailAddresses);
            }

            //firebase
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(newCanceledRequest);
            // The push uses the DTO mapped from the saved cancel row, so the payload carries the
            // new row's code and signatures.
            if (newCanceledRequest.IsFromMobile)
            {
                SendFirebaseNotification(masterRequestDto);
            }
        }

        /// <summary>
        /// Sends the cancel push for the new request. It takes the first signature whose
        /// MasterRequestCode equals the request's code. If there is none, reading
        /// MasterRequestSignatureCode throws NullReferenceException, so the mapped DTO must carry
        /// the signatures created during the cancel.
        /// </summary>
        private void SendFirebaseNotification(WfMasterRequestDto masterRequestDto)
        {
            int signatureCode =  masterRequestDto.WfMasterRequestsSignatures.FirstOrDefault(x => x.MasterRequestCode == masterRequestDto.MasterRequestCode.GetValueOrDefault())
                .MasterRequestSignatureCode;
            // The step number of that first signature goes into the payload, so the receiving app
            // can tell which approval step is waiting.
            var tmpStepNumber =_unitOfWork.MasterRequestRepo
                .GetSignatureStepNumber(signatureCode);
            // The payload marks the template as Cancel and the request status as Pending.
            // CreatedByNavigation must be loaded on the DTO, because both the current user code
            // and the employee lookup are read from it.
            FirebaseNotificationCommenDto firebaseNotificationCommenDto = new FirebaseNotificationCommenDto
            {
                RequestType = masterRequestDto.RequestTypeCode,
                AddBy = masterRequestDto.CreatedBy,
                EmployeeCode = masterRequestDto.EmployeeCode,
                RequestDate = masterRequestDto.RequestDate,
                CurrentUserCode = masterRequestDto.CreatedByNavigation.SecurityUserCode,
                TemplateStatus = (byte)MobileNotificationTemplateStatus.Cancel,
                CurrentEmployeeDto =GetEmployeeNameByUserId(masterRequestDto.CreatedByNavigation.SecurityUserCode),
                FirebaseRequestDataDto = new FirebaseRequestDataDto
                {
                    RequestId = masterRequestDto.MasterRequestCode.GetValueOrDefault(),
                    SignatureId = signatureCode ,
                    StepNumber = tmpStepNumber,
                    RequestType = masterRequestDto.RequestTypeCode,
                    RequestStatus = (byte) WorkflowEnum.RequestStatus.Pending
                }
            };
            // The template is picked only after the payload exists, because
            // GetNotificationTemplate takes both the request DTO and the filled payload.
            firebaseNotificationCommenDto.MobileNotificationTemplate = GetNotificationTemplate(masterRequestDto, firebaseNotificationCommenDto);
            SendFirebaseNotificationSig(firebaseNotificationCommenDto);
        }

        /// <summary>
        /// Mails the cancel notice to the recipients gathered while the cancel's signatures were
        /// created. In general-password mode the list is first updated with the
        /// AlternateReceiveEmail config value.
        /// </summary>
        private void SendMailCancel(WfMasterRequestDto dto, List<EmployeeDto> lstMailAddresses)
        {
            if (SendMailData.IsGeneralPassword)
            {
                var alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo
                    .GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
                UpdateMailingList(lstMailAddresses, alternateReceiveEmail);
            }

            // The template is built from the caller's DTO, whose RequestTypeCode CancelRequest has
            // already overwritten with the stored type. The list passed here is the one after
            // UpdateMailingList.
            var emailTemplate = GetEmailTemplate(dto, 4, null, lstMailAddresses: lstMailAddresses);
            ((RequestType)dto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(dto.TrackCode, lstMailAddresses, null, null, emailTemplate.Subject, emailTemplate.Body, dto.MasterRequestCode.GetValueOrDefault(), dto.CreatedBy,SendMailData.IsSendMail);
        }

        /// <summary>
        /// Copies request type, track, request dates and employee from the stored request. Creator
        /// and creation date come from the caller. CancelRequestNumber holds the original's code
        /// and MasterRequestCode is reset to 0 so a new row is inserted. For example, cancelling
        /// request 1500 gives a row with CancelRequestNumber 1500 and MasterRequestCode 0 until
        /// saved. DepartmentApproval starts at Inprogress, so the cancel goes through its own
        /// signature chain.
        /// </summary>
        private WfMasterRequest ResetCancelRequest(WfMasterRequestDto dto, WfMasterRequest masterRequestEntity)
        {
            return new WfMasterRequest
            {
                CancelRequestNumber = dto.MasterRequestCode,
                MasterRequestCode = 0, //Reset it for New Entry 
                RequestTypeCode = masterRequestEntity.RequestTypeCode,
                TrackCode = masterRequestEntity.TrackCode,
                RequestDate = masterRequestEntity.RequestDate,
                RequestDateHijri = masterRequestEntity.RequestDateHijri,
                EmployeeCode = masterRequestEntity.EmployeeCode,
                MainType = (byte)MainType.Canceled, //Cancel Request 
                Canceled = false,
                DepartmentApproval = (byte)DepartmentApproval.Inprogress, //DepartementApproval = Inprogress 
                CreatedBy = dto.CreatedBy,
                CreationDate = dto.CreationDate,
                CreationDateHijri = DateUtilities.ConvertDateToHijri(dto.CreationDate, 0)
            };
        }

        /// <summary>
        /// Passes the check straight to the repository, which reports whether any signature of the
        /// request has already been acted on.
        /// </summary>
        public bool CheckHaveAnySignatureDone(int masterRequestCode)
        {
            return _unitOfWork.MasterRequestRepo.CheckHaveAnySignatureDone(masterRequestCode);
        }

        /// <summary>
        /// Records one approver's decision. The steps run in this order: checks, staging the
        /// signature, storing attachments, applying approved extra fields, Commit, then mail and
        /// mobile push. The repository's SaveSignature returns the next signer's user code, 0 when
        /// no one signs next, and puts the next signature's id in nextSignId. The method returns
        /// that user code.
        /// </summary>
        public async Task<int> SaveSignature(WfMasterRequestsSignatureDto dto)
        {
            _unitOfWork.LogData = LogData;

            // All checks run before anything is mapped or staged, so a failed check leaves the
            // unit of work with nothing pending.
            validateSaveSignature(dto);

            //Signature
            var entity = _mapper.Map<WfMasterRequestsSignature>(dto);

            // The request type code is cast to RequestType so the repository can route the save by
            // type.
            var userCode = _unitOfWork.MasterRequestRepo.SaveSignature(entity, (RequestType)dto.RequestTypeCode, out int nextSignId);

            //Attachment //
            await SaveAttachmentListSignatureFiles(dto);


            //Update Request For Request Canceled
            if (dto.Approved == (byte)SignatureStatus.Approved)
                UpdateRequest(dto);

            // Attachments are written to storage before this Commit. The delegation update in
            // UpdateRequest goes through DapperDataLayer with its own connection string instead of
            // a repository.
            _unitOfWork.Commit();


            //Email
            if (CheckToSendEmail(dto.RequestTypeCode) && SendMailData.IsSendMail)
                await SendSignatureMail(dto, userCode);
            // The mobile push depends only on the request type's IsMobile flag. It is not tied to
            // the mail settings checked above.
            if (_unitOfWork.WfCommenRepo.GetRequestType(dto.RequestTypeCode).IsMobile)
            {
                // Template status is 1 when another signer is next. With no next signer it is 2 on
                // approve and 3 on reject, and it stays 0 otherwise, for example on Inverse. A
                // final approver who approves gets userCode 0, so the status is 2.
                byte status = 0;
                if (userCode != 0)
                {
                    status = 1;//notification
                }
                else
                {
                    if (dto.Approved == (byte) SignatureStatus.Approved)
                    {
                        status = 2;//approved
                    }
                    else
                    {
                        if (dto.Approved == (byte)SignatureStatus.Rejected)
                        {
                            status = 3;//rejected
                        }
                    }
                }
                // Reloads the master request after Commit, so the payload is built from the saved
                // request.
                var masterEntity = _unitOfWork.MasterRequestRepo.GetById(entity.MasterRequestCode);
                // The step number is looked up for the next signature, so the push points the next
                // signer to their own step.
                var tmpStepNumber =_unitOfWork.MasterRequestRepo
                    .GetSignatureStepNumber(nextSignId);
                // RequestStatus stays Pending while a next signature exists (nextSignId greater
                // than 0). Otherwise it carries the signer's own Approved value, for example
                // Rejected.
                FirebaseNotificationCommenDto firebaseNotificationCommenDto = new FirebaseNotificationCommenDto
                {
                    RequestType = masterEntity.RequestTypeCode,
                    NextUserId = userCode,
                    AddBy = masterEntity.CreatedBy,
                    EmployeeCode = masterEntity.EmployeeCode,
                    RequestDate = masterEntity.RequestDate,
                    CurrentUserCode = dto.UserCode,
                    TemplateStatus = status,
                    CurrentEmployeeDto = GetEmployeeNameByUserId(entity.UserCode),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto
                    {
                        RequestId = masterEntity.MasterRequestCode,
                        SignatureId = nextSignId,
                        StepNumber = tmpStepNumber,
                        RequestType = masterEntity.RequestTypeCode,
                        RequestStatus = nextSignId>0 ? (byte)WorkflowEnum.RequestStatus.Pending : dto.Approved
                    }
                };
                // The template is chosen from the reloaded request mapped to a DTO, together with
                // the payload built above.
                var masterRequestDto = _mapper.Map<WfMasterRequestDto>(masterEntity);
                firebaseNotificationCommenDto.MobileNotificationTemplate = GetNotificationTemplate(masterRequestDto , firebaseNotificationCommenDto);
                SendFirebaseNotificationSig(firebaseNotificationCommenDto);

            }

            // Callers receive the next signer's user code, 0 when no one signs next.
            return userCode;
        }

        /// <summary>
        /// Stores the signature's attachments in Azure or on local disk, depending on
        /// WFWorkedAzure. Entries with base64 content are written. Entries without content are not
        /// written, but their names matter in the local branch, which treats the list as the full
        /// set of files to keep.
        /// </summary>
        public async Task SaveAttachmentListSignatureFiles(WfMasterRequestsSignatureDto model)
        {
            // A null or empty file list leaves storage untouched.
            if (model.MasterRequestsSignatureFiles != null && model.MasterRequestsSignatureFiles.Any() && model.MasterRequestsSignatureFiles.Count() > 0)
            {
                // Only entries with content are name-checked, and all of them are checked before
                // any file is written. One bad name rejects the whole batch with CustomException.
                if (model.MasterRequestsSignatureFiles.Any(p => !string.IsNullOrEmpty(p.Filebase64) && !IsPlainFileName(p.FileName)))
                    throw new CustomException("Invalid attachment file name");

                // The signature's step number is used only to build the local folder path.
                var signatureStepNumber =_unitOfWork.MasterRequestRepo
                    .GetSignatureStepNumber(model.MasterRequestSignatureCode);


                var confValue = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure));
                var _isAzureWorked = Convert.ToBoolean(confValue);
                if (_isAzureWorked)
                {
                    // A missing WorkFlowFolder setting becomes an empty account name rather than
                    // null.
                    var account = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    // The request code is zero-padded to seven digits and the request type to
                    // three. For example, request 42 of type 7 goes under "0000042" with type
                    // segment "007".
                    var internalPath = model.MasterRequestCode.ToString("0000000");
                    AzureStorageManagement _azureStorageManagement =
                        new AzureStorageManagement(AzureServicePlanEnum.WorkFlow, account, internalPath, model.RequestTypeCode.ToString("000"));
                    // Each upload and temp deletion is awaited in turn, so all of them finish
                    // before this method returns and Commit runs, and upload exceptions reach the
                    // caller.
                    foreach (var p in model.MasterRequestsSignatureFiles)
                    {
                        // Entries without base64 content are not uploaded; only new content
                        // reaches Azure.
                        if (!string.IsNullOrEmpty(p.Filebase64))
                        {
                            // Convert.FromBase64String throws FormatException on text that is not
                            // valid base64.
                            var bytes = Convert.FromBase64String(p.Filebase64);

                            // convert to stream and send
                            using (var ms = new System.IO.MemoryStream(bytes))
                            {
                                await _azureStorageManagement.UploadFile(p.FileName, ms);
                            }

                            // The temp copy is removed only after its upload has completed.
                            DeleteFileFromTemp(p.FileName);
                        }
                    }
                }
                else
                {
                    // Local storage keeps a folder for each request, type and signature step.
                    var _localStorageManagement = new LocalStorageManagement();


                    // The folder is built from the request code, request type and the step number
                    // read above.
                    string destinationPath = _localStorageManagement.GetWorkFlowPathAttachmentForSignature(model.MasterRequestCode, (RequestType)model.RequestTypeCode, signatureStepNumber);

                    // Writes each entry that has content into the step folder under its plain file
                    // name.
                    model.MasterRequestsSignatureFiles.ForEach(p =>
                    {
                        if (!string.IsNullOrEmpty(p.Filebase64))
                        {
                            _localStorageManagement.SaveFile(destinationPath, p.Filebase64, p.FileName);
                        }
                    });

                    // Scans the folder after writing and removes every file not named in the list.
                    // For example, a folder holding a.pdf and b.pdf, with a list of a.pdf (no
                    // content) and c.pdf (content), ends up with a.pdf and c.pdf.
                    System.IO.FileInfo[] fileList = new System.IO.DirectoryInfo(destinationPath).GetFiles();
                    foreach (System.IO.FileInfo file in fileList)
                    {
                        // Names are compared with ==, which is an exact, case-sensitive match. A
                        // stored file whose name differs from a list entry only in letter case is
                        // deleted.
                        if (!model.MasterRequestsSignatureFiles.Where(p => p.FileName == file.Name).Any())
                        {
                            file.Delete();
                        }

                        // The temp copy is removed for every file found in the folder, whether it
                        // was kept or deleted.
                        DeleteFileFromTemp(file.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Accepts only a bare file name. It rejects null or blank, any slash, backslash or colon,
        /// any name that Path.GetFileName would shorten, and "." or "..". For example, "scan.pdf"
        /// passes, while "..\scan.pdf" and "c:scan.pdf" fail.
        /// </summary>
        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrWhiteSpace(fileName)
                   && fileName.IndexOfAny(new[] { '/', '\\', ':' }) < 0
                   && fileName == System.IO.Path.GetFileName(fileName)
                   && fileName != "." && fileName != "..";
        }

        /// <summary>
        /// The temp path comes from the inherited GetWorkFlowSourceFileAttachment. A file that is
        /// not there is skipped without error.
        /// </summary>
        private void DeleteFileFromTemp(string fileName)
        {
            var SourceFile = GetWorkFlowSourceFileAttachment(fileName);
            if (System.IO.File.Exists(SourceFile))
            {
                System.IO.File.Delete(SourceFile);
            }
        }

        /// <summary>
        /// Called from SaveSignature only when the decision is Approved. It writes the fields the
        /// approver supplied for the request's type. Each block checks dto.RequestTypeCode against
        /// its own type, reloads the request, and leaves it alone when the stored request is a
        /// cancel (MainType.Canceled). The delegation block needs no extra property. All the others
        /// do nothing when UpdateRequestExtraProperty is null.
        /// </summary>
        public void UpdateRequest(WfMasterRequestsSignatureDto dto)
        {
            // 1. Vehicle Cost
            if (dto.RequestTypeCode == (int)RequestType.Vehicles && dto.UpdateRequestExtraProperty != null)
            {
                // Without a cost value the vehicle request is not touched.
                if (dto.UpdateRequestExtraProperty.VehicleRequestVehicleCost.HasValue)
                {
                    var vehicleRequest = _unitOfWork.VehicleRequestRepo.GetById(dto.MasterRequestCode);
                    // The cost is set on the vehicle detail row, and that row is what gets passed
                    // to Edit.
                    if (vehicleRequest.MainType != (byte)MainType.Canceled)
                    {
                        vehicleRequest.VehiclesRequestNavigations.VehicleCost = dto.UpdateRequestExtraProperty.VehicleRequestVehicleCost;
                        _unitOfWork.VehicleRequestRepo.Edit(vehicleRequest.VehiclesRequestNavigations);
                    }
                }
            }

            // 2. Renew Contract
            if (dto.RequestTypeCode == (int)RequestType.RenewContractRequest && dto.UpdateRequestExtraProperty != null)
            {
                // Any one of the three contract fields triggers the update.
                if (dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractCode != null || dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractFromDate != null ||
                    dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractToDate != null)
                {
                    var renewContractRequest = _unitOfWork.RenewContractRequestRepo.GetById(dto.MasterRequestCode);
                    if (renewContractRequest.MainType != (byte)MainType.Canceled)
                    {
                        // ContractCode is overwritten every time, with a null code becoming 0
                        // through GetValueOrDefault. The dates change only when given. Sending
                        // only a from-date therefore also sets ContractCode to 0.
                        renewContractRequest.RenewContractRequestNavigations.ContractCode = dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractCode.GetValueOrDefault();
                        if (dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractFromDate != null)
                        {
                            renewContractRequest.RenewContractRequestNavigations.ContractFromDate = dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractFromDate;
                        }

                        if (dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractToDate != null)
                        {
                            renewContractRequest.RenewContractRequestNavigations.ContractToDate = dto.UpdateRequestExtraProperty.RenewContractRequestRenewContractToDate;
                        }

                        _unitOfWork.RenewContractRequestRepo.Edit(renewContractRequest.RenewContractRequestNavigations);
                    }
                }
            }

            // 3. New Job
            if (dto.RequestTypeCode == (int)RequestType.NewJobRequest && dto.UpdateRequestExtraProperty != null &&
                dto.UpdateRequestExtraProperty.NewJobRequestSectionCode != "")
            {
                // The guard above excludes only the empty string, so a null section code passes
                // and is written to the detail.
                var newJobRequest = _unitOfWork.NewJobRequestRepo.GetById(dto.MasterRequestCode);
                if (newJobRequest.MainType != (byte)MainType.Canceled)
                {
                    newJobRequest.NewJobRequestNavigations.SectionCode = dto.UpdateRequestExtraProperty.NewJobRequestSectionCode;
                    // New-job requests save through UpdateRequestSectionCode instead of a general
                    // Edit of the detail row.
                    _unitOfWork.NewJobRequestRepo.UpdateRequestSectionCode(newJobRequest.NewJobRequestNavigations);
                }
            }

            // 4. Housing New Employee
            if (dto.RequestTypeCode == (int)RequestType.HousingEmployeeRequest && dto.UpdateRequestExtraProperty != null &&
                !string.IsNullOrEmpty(dto.UpdateRequestExtraProperty.HousingEmployeeRequestBuildingCode) &&
                !string.IsNullOrEmpty(dto.UpdateRequestExtraProperty.HousingEmployeeRequestRoomStaffTypeCode) &&
                !string.IsNullOrEmpty(dto.UpdateRequestExtraProperty.HousingEmployeeRequestRoomNumber))
            {
                // Runs only when building, room type and room number are all non-empty. The
                // room-type value from the DTO goes into the detail's RoomTypeCode.
                var housingEmployeeRequest = _unitOfWork.HousingEmployeeRequestRepo.GetById(dto.MasterRequestCode);
                if (housingEmployeeRequest.MainType != (byte)MainType.Canceled)
                {
                    housingEmployeeRequest.HousingEmployeeRequestNavigations.BuildingCode = dto.UpdateRequestExtraProperty.HousingEmployeeRequestBuildingCode;
                    housingEmployeeRequest.HousingEmployeeRequestNavigations.RoomTypeCode = dto.UpdateRequestExtraProperty.HousingEmployeeRequestRoomStaffTypeCode;
                    housingEmployeeRequest.HousingEmployeeRequestNavigations.RoomNumber = dto.UpdateRequestExtraProperty.HousingEmployeeRequestRoomNumber;
                    _unitOfWork.HousingEmployeeRequestRepo.Edit(housingEmployeeRequest.HousingEmployeeRequestNavigations);
                }
            }

            // 5. Transfer Request From Department   
            if (dto.RequestTypeCode == (int)RequestType.TransferRequestFromDepartment && dto.UpdateRequestExtraProperty != null &&
                dto.UpdateRequestExtraProperty.TransferRequestCostCenter != "")
            {
                // As with new-job requests, only an empty cost center is excluded by the guard; a
                // null one is written.
                var transferRequest = _unitOfWork.TransferRequestFromDepartmentRepo.GetById(dto.MasterRequestCode);
                if (transferRequest.MainType != (byte)MainType.Canceled)
                {
                    transferRequest.TransferRequestNavigations.CostCenter = dto.UpdateRequestExtraProperty?.TransferRequestCostCenter;
                    _unitOfWork.TransferRequestFromDepartmentRepo.Edit(transferRequest.TransferRequestNavigations);
                }

            }
            // 6. Employee Delegation
            if (dto.RequestTypeCode == (int)RequestType.EmployeeDelegationRequest)
            {
                // Delegation needs no approver fields. The stored request's DepartmentApproval, as
                // the repository returns it at this point, decides whether the delegation row is
                // changed.
                var employeeDelegationRequest =
                    _unitOfWork.EmployeeDelegationRequestRepo.GetEmployeeDelegationRequest(dto.MasterRequestCode);

                if (employeeDelegationRequest.DepartmentApproval == (byte)DepartmentApproval.Approved)
                {
                    try
                    {
                        var tableName = "Emp_Delegation";

                        // The table name is a fixed constant and the delegation id is bound as the
                        // @DelegationId parameter. The update goes through DapperDataLayer on the
                        // branch connection string, not through the unit of work.
                        var queryString = $"Update {tableName} set RowStatusCode=1 where DelegationId=@DelegationId ";
                        var parameters = new Dictionary<string, object>
                        {
                            { "DelegationId", employeeDelegationRequest.EmployeeDelegationRequestNavigations.DelegationId }
                        };
                        DapperDataLayer.Query<string>(ApplicationContext.ConnectionManager.BranchConnectionString,
                            queryString, parameters);
                    }
                    catch (Exception)
                    {
                        // Any failure of the update is replaced by one CustomException with a
                        // fixed message; the original exception is not passed on.
                        throw new CustomException("Error While Updating Delegation");
                    }
                }

            }

            // 7. SocialCare
            if (dto.RequestTypeCode == (int)RequestType.SocialCareRequest && dto.UpdateRequestExtraProperty != null)
            {
                // The new cost must fit in what is left of the yearly allowance. That allowance is
                // DueValue minus the repository's sum for this employee, care type and the booking
                // year. For example, with DueValue 5000 and 3200 used, 1800 remains: a cost of
                // 2000 throws and 1800 is accepted.
                if (dto.UpdateRequestExtraProperty.SocialCareRequestCost != null)
                {
                    // The cast picks the GetById declared on IMasterRequestCommonRepo. It returns
                    // the master request with its social care detail loaded.
                    var requestFinance = ((IMasterRequestCommonRepo)_unitOfWork.SocialCareRequestRepo).GetById(dto.MasterRequestCode);
                    if (requestFinance.MainType != (byte)MainType.Canceled)
                    {
                        // The year is taken from the detail's StartBookingDate, and a null
                        // employee code is passed as 0.
                        var usedInYear = _unitOfWork.SocialCareRequestRepo.GetRequestSumCostForEmployee(requestFinance.EmployeeCode.GetValueOrDefault(), dto.MasterRequestCode, requestFinance.SocialCareRequestNavigations.SocialCareTypeCode,requestFinance.SocialCareRequestNavigations.StartBookingDate.Year);
                        var maxDue = requestFinance.SocialCareRequestNavigations.DueValue;
                        var dif = maxDue - usedInYear;
                        if (dto.UpdateRequestExtraProperty.SocialCareRequestCost>dif)
                        {
                            throw new CustomException(FinancialRequestsRes.MsgCostValid);
                        }
                        requestFinance.SocialCareRequestNavigations.Cost = dto.UpdateRequestExtraProperty.SocialCareRequestCost;
                        _unitOfWork.SocialCareRequestRepo.Edit(requestFinance.SocialCareRequestNavigations);
                    }
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order: request type, then comment rules for the chosen status,
        /// then the signature's turn and owner. The first failure throws CustomException and
        /// nothing after it is checked.
        /// </summary>
        private void validateSaveSignature(WfMasterRequestsSignatureDto dto)
        {
            // 1. Check request Type
            var requestTypeCode = _unitOfWork.MasterRequestRepo.GetById(dto.MasterRequestCode).RequestTypeCode;
            // The type sent by the client must equal the stored request's type. A request code
            // that loads no request throws NullReferenceException here.
            if (requestTypeCode != dto.RequestTypeCode)
                throw new CustomException(ValidationMessageRes.MsgRequestTypeNotValid);

            // Refuse Request ==> Coomment is Mandatory 
            if (dto.Approved == (byte)SignatureStatus.Rejected && string.IsNullOrEmpty(dto.SignatureComment))
            {
                // A rejection without a comment is refused only when the request type is set to
                // require one. Approval follows the same rule with its own setting, Inverse always
                // needs a comment, and a Pending decision is refused whatever its comment.
                if (_unitOfWork.WfCommenRepo.CheckSignatureRefusedComentMandatory(dto.RequestTypeCode))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureRefusedComentMandatory);
            }
            //approved ==> Coomment is Mandatory 
            else if (dto.Approved == (byte)SignatureStatus.Approved && string.IsNullOrEmpty(dto.SignatureComment))
            {
                if (_unitOfWork.WfCommenRepo.CheckSignatureApprovedComentMandatory(dto.RequestTypeCode))
                    throw new CustomException(WorkflowCommonRes.MsgSignatureApprovedComentMandatory);
            }
            //Inverse ==> Coomment is Mandatory 
            else if (dto.Approved == (byte)SignatureStatus.Inverse && string.IsNullOrEmpty(dto.SignatureComment))
                    throw new CustomException(WorkflowCommonRes.SignatureCommentInverseRequired);
            // Cant Save Signature with Signature Status = 0 (Pending)
            else if (dto.Approved == (byte)SignatureStatus.Pending)
                throw new CustomException(WorkflowCommonRes.ApprovedActionCantBePending);

            //------------------------------------
            var signature = GetSignatureById(dto.MasterRequestSignatureCode);

            // The signature must be the current turn: neither already acted on nor still waiting
            // for an earlier step. It must also belong to the user submitting it.
            if (signature.Turn == (byte)SignaturePriority.ActionTaken)
                throw new CustomException(WorkflowCommonRes.SignatureActionTaken);

            if (signature.Turn == (byte)SignaturePriority.Waiting)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingYourTurn);

            if (signature.UserCode != dto.UserCode)
                throw new CustomException(WorkflowCommonRes.SignatureNotPendingInThisUser);
        }

        /// <summary>
        /// Sends every mail a saved decision triggers, as separate groups. Track-level notices go
        /// out when the request is approved, then a notice to the request's employee, then a
        /// rejection notice to the creator. Last comes either a notice to the next signer or a
        /// final-approval notice to the creator. Runs after Commit, so an exception here reaches
        /// the caller with the signature already saved.
        /// </summary>
        private async Task SendSignatureMail(WfMasterRequestsSignatureDto model, int userCode)
        {
            var alternateReceiveEmail = string.Empty;
            // The alternate address is read once, and only in general-password mode. Otherwise it
            // stays empty for every UpdateMailingList call below.
            if (SendMailData.IsGeneralPassword)
                alternateReceiveEmail =
                    Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(
                        Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));

            // currentEmployee is the signer, and it is passed to every template built below.
            EmployeeDto currentEmployee = GetEmployeeNameByUserId(model.UserCode);

            var requestEntity = _unitOfWork.MasterRequestRepo.GetById(model.MasterRequestCode);
            var requestDto = _mapper.Map<WfMasterRequestDto>(requestEntity);

            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(requestDto.RequestTypeCode);

            var attachments = new List<Attachment>();
            // Attachments are gathered once and reused for each mail this method sends.
            attachments = await CheckGetAttachmentTomail(requestDto, attachments);

            // Apporved and Request is Employee Request , and TheCurrent User is Department Manager
            // Notify Department Mangaer that Track is After Specific Level 
            if (requestDto.DepartmentApproval == (byte)DepartmentApproval.Approved && requestType.SendEmailNotification)
            {
                var track = _unitOfWork.TrackRepo.GetById(requestDto.TrackCode);

                // SendEmailAfterTrack holds one address, which is wrapped in an EmployeeDto so the
                // usual mail path can send to it.
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                {
                    var to = new EmployeeDto()
                    {
                        EMail = track.SendEmailAfterTrack
                    };
                    var mailAddresses = new[] {to}.ToList();

                    // The template is built from the original address list, before
                    // UpdateMailingList changes it.
                    var trackEmail = GetEmailTemplate(requestDto, 2, currentEmployee, mailAddresses, track.EmailAfterTrackTemplateCode);
                    UpdateMailingList(mailAddresses , alternateReceiveEmail);
                    ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses, null,
                        attachments,
                        trackEmail.Subject, trackEmail.Body,
                        model.MasterRequestCode,
                        model.UserCode,SendMailData.IsSendMail);
                }

                // Notify Specific User Types 
                if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                {

                    // The user-type list is parsed with int.Parse: "3,5" gives 3 and 5. An empty
                    // or non-numeric entry, as in "3,,5", throws FormatException.
                    var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                    // When the request has no employee, the signer's employee code is used for the
                    // user-type lookups.
                    int employeeCode = requestDto.EmployeeCode ?? currentEmployee.EmployeeCode;

                    foreach (var userType in userTypes)
                    {
                        var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(employeeCode, (byte)userType, null);
                        var empData = GetEmployeeByUserType(employeeType, (byte)userType, null);
                        // If no employee is found for a user type, CustomException is thrown
                        // unless the track's SkippSendEmailAfterTrack flag is set. With the flag
                        // set, that type is skipped.
                        if (empData == null && !track.SkippSendEmailAfterTrack)
                        {
                            throw new CustomException(WorkflowCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist);
                        }

                        if (empData != null)
                        {
                            var mailAddresses = new[] { empData }.ToList();
                            var trackEmail = GetEmailTemplate(requestDto, 2, currentEmployee, mailAddresses, track.EmailUserTypeAfterTrackTemplateCode);
                            UpdateMailingList(mailAddresses, alternateReceiveEmail);
                            ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses, null,
                            attachments,
                            trackEmail.Subject, trackEmail.Body,
                            model.MasterRequestCode,
                            model.UserCode, SendMailData.IsSendMail);
                        }
                    }
                   
                }
            }

            // employeeUserId stays null unless the employee notice below is sent. The later checks
            // read null as "creator differs from the employee".
            int? employeeUserId = null;

            if (requestType.SendEmailNotification)
            {
                if (requestDto.EmployeeCode != null)
                {
                    // The template status starts as Pending and changes only for Approved or
                    // Rejected, so an Inverse decision mails the Pending template.
                    byte templateStatus = (byte)MobileNotificationTemplateStatus.Pending;
                    if (model.Approved == (byte)SignatureStatus.Approved)
                        templateStatus = (byte)MobileNotificationTemplateStatus.Approve;
                    else if (model.Approved == (byte)SignatureStatus.Rejected)
                        templateStatus = (byte)MobileNotificationTemplateStatus.Reject;

                    employeeUserId =
                        _unitOfWork.SecurityUserRepo.GetUserIdByEmployeeCode(requestDto.EmployeeCode.Value);
                    // The employee the request is for is both the recipient of this mail and the
                    // source of the UserId checked for the mobile notification.
                    EmployeeDto senderEmp = MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(requestDto.EmployeeCode));
                    var mailAddresses = new[] { senderEmp }.ToList();

                    var approveRequestEmail =
                        GetEmailTemplate(requestDto, templateStatus, currentEmployee, mailAddresses);
                    UpdateMailingList(mailAddresses, alternateReceiveEmail);
                    ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses,
                        null, attachments,
                        approveRequestEmail.Subject, approveRequestEmail.Body,
                        model.MasterRequestCode,
                        model.UserCode, SendMailData.IsSendMail);
                    
                    //Send Mobile Notification
                    if (requestDto.DepartmentApproval == (byte)DepartmentApproval.Approved || requestDto.DepartmentApproval == (byte)DepartmentApproval.Rejected)
                    {
                        // The mobile notification is sent only after the request reaches Approved
                        // or Rejected. It needs a positive UserId on the employee, and is
                        // addressed to the user id found for the employee code.
                        if (senderEmp.UserId > 0)
                        {
                            SendWorkFlowNotificationToUser(model.SignatureDate.GetValueOrDefault(),
                                requestDto.MasterRequestCode.GetValueOrDefault(), approveRequestEmail,
                                employeeUserId.GetValueOrDefault(), model.UserCode);
                        }
                    }
                }
            }

            // Request is Refused, also Not Employee Request
            // Notify Employee if Request is Employee
            if (model.Approved == (int)SignatureStatus.Rejected)
            {
                // The creator is mailed only when they are not the employee's own user. In that
                // case the employee already got the rejection notice above.
                if (employeeUserId == null || requestDto.CreatedBy != employeeUserId.Value)
                {
                    if (requestType.SendEmailNotification)
                    {
                        // The lookup is by user rather than by employee code, which is why 0 is
                        // passed as the code together with the creator's user id.
                        var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserTypes.Employee, requestDto.CreatedBy);
                        var creatingEmp = GetEmployeeByUserType(employeeType, (byte)UserTypes.Employee, requestDto.CreatedBy);
                        var mailAddresses = new[] { creatingEmp }.ToList();

                        var approveRequestEmail =
                            GetEmailTemplate(requestDto, 3, currentEmployee, mailAddresses);
                        UpdateMailingList(mailAddresses, alternateReceiveEmail);
                        ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses,
                            null, attachments,
                            approveRequestEmail.Subject, approveRequestEmail.Body,
                            model.MasterRequestCode,
                            model.UserCode, SendMailData.IsSendMail);
                    }
                }
            }

            #region CreatedByUser
            //Notify New Sign had been add
            if (userCode != 0 && requestType.SendEmailNotification)
            {
                // A non-zero userCode means another signer is next. They get the template with
                // status 1, looked up by their user id.
                var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserTypes.Employee, userCode);
                var otherEmp = GetEmployeeByUserType(employeeType, (byte)UserTypes.Employee, userCode);
                var mailAddresses = new[] { otherEmp }.ToList();

                var approveRequestEmail =
                    GetEmailTemplate(requestDto, 1, currentEmployee, mailAddresses);
                UpdateMailingList(mailAddresses, alternateReceiveEmail);
                ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses,
                    null, attachments,
                    approveRequestEmail.Subject, approveRequestEmail.Body,
                    model.MasterRequestCode,
                    model.UserCode, SendMailData.IsSendMail);
            }
            // else if it is final approval notify the created employee that his request got approved
            else if (model.Approved == (byte)SignatureStatus.Approved &&
              (employeeUserId == null || requestDto.CreatedBy != employeeUserId.Value))
            {
                // Reached only when no one signs next and the decision is Approved. The creator is
                // told of final approval unless they are the employee already mailed above.
                if (requestType.SendEmailNotification)
                {
                    var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserTypes.Employee, requestDto.CreatedBy);
                    var creatingEmp = GetEmployeeByUserType(employeeType, (byte)UserTypes.Employee, requestDto.CreatedBy);
                    var mailAddresses = new[] { creatingEmp }.ToList();

                    var approveRequestEmail =
                        GetEmailTemplate(requestDto, 2, currentEmployee, mailAddresses);
                    UpdateMailingList(mailAddresses, alternateReceiveEmail);
                    ((RequestType)requestDto.RequestTypeCode).SendMailWithEmbeddedImagesAsync(requestDto.TrackCode, mailAddresses,
                        null, attachments,
                        approveRequestEmail.Subject, approveRequestEmail.Body,
                        model.MasterRequestCode,
                        model.UserCode, SendMailData.IsSendMail);
                }
            }

            #endregion
        }

        /// <summary>
        /// Maps the repository's previous signature for the given master request code to a DTO.
        /// </summary>
        public WfMasterRequestsSignatureDto GetPrevSignatureById(int masterRequestCode)
        {
            return _mapper.Map<WfMasterRequestsSignatureDto>(_unitOfWork.MasterRequestRepo.GetPrevSignatureById(masterRequestCode));
        }
    }
}
