/*
 * Builds the English and Arabic mobile notification texts for six workflow request kinds: medical
 * insurance cancellation, back to work, new job, transfer, target and medical insurance
 * registration. Each method follows the same path. It reloads the request by its master code
 * through that kind's repository and maps it to a WfMasterRequestDto. When MainType is above zero,
 * it takes the kind's detail from the parent request. It then finds the employee, picks a
 * NotificationTemplateCodes value from the caller's TemplateStatus and fetches the stored template
 * for that code and request type. Last, it fills a kind-specific fields object and passes both
 * bodies through RazorParse with it. The methods share only the injected _unitOfWork and _mapper
 * and the helpers GetReceiverUser, GetSignatureLink and GetEmployeeByUserType.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore.Internal;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.RecruitRequests.Dto;
using RazorEngine;
using DALTATO.Exceptions;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// Builds the notification for a medical insurance cancellation request. It renders the
        /// template with MedicalInsuranceRegisterRequestFields, the same fields type the
        /// registration method below uses, so both kinds' templates can refer to the same
        /// placeholders.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForMedicalInsuranceCancelRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The caller's DTO is used only for its MasterRequestCode. It is then replaced by a
            // freshly mapped copy of the stored request, so other values the caller set on it are
            // not seen below. A null code reaches GetById as 0 through GetValueOrDefault.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MedicalInsuranceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // For a request with MainType above zero, the medical insurance detail comes from the
            // parent request instead of this record. The parent navigation is then set to null, so
            // the DTO used below no longer holds the parent graph.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.MedicalInsuranceRequest = masterRequest.ParentRequestNavigation.MedicalInsuranceRequest;
                masterRequest.ParentRequestNavigation = null;

            }
            // The employee comes from the user who created the request, not from an employee code
            // on it. GetEmployeeType is called with 0, the SpecificUser type and CreatedBy. Its
            // result goes to GetEmployeeByUserType with the same type and creator to obtain the
            // employee DTO.
            var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            // The employee code is passed with the current language from ApplicationContext. The
            // returned record supplies both the English and the Arabic name, department, section
            // and position fields below.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCodes;
            // TemplateStatus selects the template: 2 gives the signatory-approval notice, 3
            // acceptance and 4 refusal. Any other value, including 0 or 1, falls to the sending
            // template. For example, a status of 4 yields MedicalInsuranceCancelRequestRefuse.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsurance_Cancel_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceCancelRequestAccept;
                    break;
                case 4:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceCancelRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceCancelRequestSending;
                    break;
            }
            // Fills the Arabic and English receiver names from the caller's mailing list through
            // out parameters. They are used only as template fields.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            // The full status list is loaded once. It is then searched twice below, once for the
            // Arabic name and once for the English name.
            var medicalInsuranceRequestStatus = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();
            // The template is found by the numeric value of the chosen code together with the
            // request type code. The text that is sent therefore depends on both the status and
            // the request type.
            MobileNotificationTemplate notificationTemplates = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);

            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplates);
            // The signature link is built from the request type navigation and the master code. A
            // null code is passed as 0.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Each status name is found by matching the request's
            // MedicalInsuranceRequestStatusCode against the list; if no entry matches,
            // FirstOrDefault leaves the field null. RequestDate is written as yyyy-MM-dd, and a
            // null date becomes the default DateTime, "0001-01-01". The signatory names are empty
            // strings when the caller supplied no CurrentEmployeeDto.
            MedicalInsuranceRegisterRequestFields medicalInsuranceRegisterRequestFields = new MedicalInsuranceRegisterRequestFields()
            {
                MedicalInsuranceRequestStatusAr=medicalInsuranceRequestStatus.Where(p=>p.MedicalInsuranceRequestStatusCode== masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode).Select(p => p.Arabic_Name).FirstOrDefault(),
                MedicalInsuranceRequestStatusEn = medicalInsuranceRequestStatus.Where(p => p.MedicalInsuranceRequestStatusCode == masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode).Select(p => p.Name).FirstOrDefault(),
                EmployeeName=employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = employeeInfo.PositionName,
                PositionNameAr = employeeInfo.PositionNameAr,
                EmployeeCode = employeeInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };
            // Both bodies are overwritten in place with the RazorParse output for the same fields
            // object. Every other property of the mapped template DTO is returned as it was
            // mapped.
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(medicalInsuranceRegisterRequestFields);
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(medicalInsuranceRegisterRequestFields);

            return templateNotificiation;
        }

        /// <summary>
        /// Builds the notification for a back to work request. Its fields carry employee,
        /// organisation and position details but no employee code or status.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForBackToWorkRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // As in the other methods, only MasterRequestCode is read from the argument. The
            // request is reloaded through BackToWorkRequestRepo, and a null code is looked up as
            // 0.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.BackToWorkRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // A request with MainType above zero takes its back to work detail from the parent
                // request. The parent navigation is then cleared.
                masterRequest.BackToWorkRequest = masterRequest.ParentRequestNavigation.BackToWorkRequest;
                masterRequest.ParentRequestNavigation = null;

            }

            // Unlike the cancellation method, the employee is taken straight from the request's
            // EmployeeCode rather than from its creator. A null code is looked up as 0.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            // The link is computed before the template is chosen. It depends only on the request
            // type and master code, not on TemplateStatus.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            NotificationTemplateCodes notificationTemplateCodes;
            // The mapping is the same as for cancellation: 2 signatory approval, 3 accept, 4
            // refuse, and anything else sending. For example, status 2 yields
            // BackToWork_SignatoryApprove.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.BackToWork_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.BackToWorkRequestAccept;
                    break;
                case 4:
                    notificationTemplateCodes = NotificationTemplateCodes.BackToWorkRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.BackToWorkRequestSending;
                    break;
            }

            // The lookup key is the numeric template code plus the request type code of the
            // reloaded request.
            MobileNotificationTemplate notificationTemplates = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);
            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(notificationTemplates);

            // The receiver names come from the mailing list through out parameters and are passed
            // through to the fields unchanged.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);

            // RequestDate is formatted as yyyy-MM-dd, so a null date renders as "0001-01-01". The
            // signatory names fall back to empty strings when CurrentEmployeeDto is null.
            BackToWorkRequestFields backToWorkRequestFields = new BackToWorkRequestFields()
            {
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = employeeInfo.PositionName,
                PositionNameAr = employeeInfo.PositionNameAr,
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };
            // The English body is rendered first and the Arabic body second. Each is replaced by
            // its RazorParse result with the same fields object.
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(backToWorkRequestFields);
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(backToWorkRequestFields);
            return templateNotificiation;
        }

        /// <summary>
        /// Builds the notification for a new job request. The rendered fields are limited to the
        /// date, signatory, receiver names and signature link.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForNewJobRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The request is reloaded through NewJobRequestRepo using only the argument's master
            // code, with null treated as 0.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.NewJobRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // Here the parent supplies the NewJobRequestNavigations collection instead of a
                // single detail record. After that copy the parent navigation is set to null.
                masterRequest.NewJobRequestNavigations = masterRequest.ParentRequestNavigation.NewJobRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            // The creating user is resolved to an employee the same way as in the cancellation
            // method: GetEmployeeType is called with 0 and SpecificUser, and GetEmployeeByUserType
            // then returns the employee DTO.
            var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // The employee record is fetched in the current language from ApplicationContext.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCodes;
            // Status 2 gives NewJob_SignatoryApprove, 3 NewJobRequestAccept and 4
            // NewJobRequestRefuse. Every other value gives NewJobRequestSending.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.NewJob_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.NewJobRequestAccept;
                    break;
                case 4:
                    notificationTemplateCodes = NotificationTemplateCodes.NewJobRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.NewJobRequestSending;
                    break;
            }
            // The template is selected by the numeric code and the request type of the reloaded
            // request, then mapped to the DTO that is returned.
            var findNotifications = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);
            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(findNotifications);

            // Fills the Arabic and English receiver names from the mailing list through out
            // parameters.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);

            // Only the date, signatory, receiver and link placeholders are filled, so a template
            // that names an employee field has no value for it here. A null RequestDate renders as
            // "0001-01-01".
            NewJobRequestFields newJobRequestFields = new NewJobRequestFields()
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };
            // The Arabic body is rendered before the English one. Both use the same fields object,
            // and the results replace the template text on the returned DTO.
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(newJobRequestFields);
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(newJobRequestFields);
            return templateNotificiation;
        }

        /// <summary>
        /// Builds the notification for a transfer request. It loads the request through
        /// TransferRequestFromDepartmentRepo and renders employee and organisation details without
        /// a request date.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForTransferRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // Only MasterRequestCode is taken from the argument. A null code is looked up as 0.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.TransferRequestFromDepartmentRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // With MainType above zero, the TransferRequestNavigations collection is copied
                // from the parent request and the parent navigation is cleared.
                masterRequest.TransferRequestNavigations = masterRequest.ParentRequestNavigation.TransferRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }


            // The employee is found from the request's creator through GetEmployeeType and
            // GetEmployeeByUserType, with the SpecificUser type and 0 as the first argument.
            var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Names, department, section and position are read from this record in the current
            // language from ApplicationContext.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCodes;
            // Status 2 gives Transfer_SignatoryApprove, 3 TransferEmployeeRequestAccept and 4
            // TransferEmployeeRequestRefuse. Any other value gives TransferEmployeeRequestSending.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.Transfer_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.TransferEmployeeRequestAccept;
                    break;
                case 4:
                    notificationTemplateCodes = NotificationTemplateCodes.TransferEmployeeRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.TransferEmployeeRequestSending;
                    break;
            }
            // The receiver names are resolved before the template lookup here. Neither call
            // depends on the other, so the order has no effect on the result.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            // The template is found by the numeric code and the request type code.
            var findNotifications = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);
            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(findNotifications);
            // The fields carry English and Arabic employee, department and section names, but no
            // date and no position. The signatory names are empty when CurrentEmployeeDto is null.
            TransferRequestFields transferRequestFields = new TransferRequestFields()
            {
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };
            // Both bodies are replaced with their RazorParse output for the transfer fields,
            // English first.
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(transferRequestFields);
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(transferRequestFields);
            return templateNotificiation;
        }

        /// <summary>
        /// Builds the notification for a target request. Its fields hold the same small set used
        /// for new job requests.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForTargetRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The request is reloaded through TargetRequestRepo, keyed by the argument's master
            // code, with null treated as 0.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.TargetRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // For MainType above zero, TargetRequestNavigations comes from the parent request
                // and the parent navigation is then set to null.
                masterRequest.TargetRequestNavigations = masterRequest.ParentRequestNavigation.TargetRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            // The creator is resolved to an employee through GetEmployeeType and
            // GetEmployeeByUserType, as in the other creator-based methods.
            var employeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(employeeType, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCodes;
            // This mapping differs from the others: refusal is chosen on status 5, not 4. Status 2
            // gives the signatory notice and 3 acceptance. Status 4, like any other value, falls
            // to TargetRequestSending; for example, a status of 4 yields the sending template.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.Target_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.TargetRequestAccept;
                    break;
                case 5:
                    notificationTemplateCodes = NotificationTemplateCodes.TargetRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.TargetRequestSending;
                    break;
            }
            // The template is found by the numeric code of the chosen status and the request type
            // code.
            var findNotifications = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);

            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(findNotifications);


            // The receiver names are filled from the mailing list through out parameters.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);

            // RequestDate uses the yyyy-MM-dd format, so a missing date shows as "0001-01-01". The
            // signatory names are empty when no CurrentEmployeeDto was given.
            TargetRequestFields targetRequestFields = new TargetRequestFields()
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };

            // The Arabic body is rendered first, then the English body, each with the same fields
            // object.
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(targetRequestFields);
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(targetRequestFields);

            return templateNotificiation;

        }

        /// <summary>
        /// Builds the notification for a medical insurance registration request. It uses the same
        /// fields type as the cancellation method, but takes the employee from the request's
        /// EmployeeCode.
        /// </summary>
        MobileNotificationTemplateDto GetMobileNotificationForMedicalInsuranceRegisterRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The stored request is reloaded through MedicalInsuranceRequestRepo by the argument's
            // master code, with null looked up as 0.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MedicalInsuranceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // When MainType is above zero, the medical insurance detail is taken from the
                // parent request and the parent navigation is cleared.
                masterRequest.MedicalInsuranceRequest = masterRequest.ParentRequestNavigation.MedicalInsuranceRequest;
                masterRequest.ParentRequestNavigation = null;

            }

            // The employee comes from the request's own EmployeeCode, not from its creator. A null
            // code is looked up as 0, in the current language from ApplicationContext.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);

            NotificationTemplateCodes notificationTemplateCodes;
            // Status 2 gives MedicalInsurance_Registeration_SignatoryApprove, 3 the accept
            // template and 4 the refuse template. Any other value gives the sending template.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsurance_Registeration_SignatoryApprove;
                    break;
                case 3:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceRegistertRequestAccept;
                    break;
                case 4:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceRegistertRequestRefuse;
                    break;
                default:
                    notificationTemplateCodes = NotificationTemplateCodes.MedicalInsuranceRegistertRequestSending;
                    break;
            }
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            MobileNotificationTemplate findNotifications = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCodes, masterRequest.RequestTypeCode);
            var templateNotificiation = _mapper.Map<MobileNotificationTemplateDto>(findNotifications);
            // The status list is read after the template lookup here. Its only use is the two name
            // searches in the fields object below.
            var medicalInsuranceRequestStatus = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();
            // The link depends only on the request type navigation and the master code.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Each status name is taken from the list entry whose code matches the request's
            // MedicalInsuranceRequestStatusCode; if none matches, the field is null. EmployeeCode
            // is written as text, and a null RequestDate renders as "0001-01-01".
            MedicalInsuranceRegisterRequestFields medicalInsuranceRegisterRequestFields = new MedicalInsuranceRegisterRequestFields()
            {
                MedicalInsuranceRequestStatusAr = medicalInsuranceRequestStatus.Where(p => p.MedicalInsuranceRequestStatusCode == masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode).Select(p => p.Arabic_Name).FirstOrDefault(),
                MedicalInsuranceRequestStatusEn = medicalInsuranceRequestStatus.Where(p => p.MedicalInsuranceRequestStatusCode == masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode).Select(p => p.Name).FirstOrDefault(),
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = employeeInfo.PositionName,
                PositionNameAr = employeeInfo.PositionNameAr,
                EmployeeCode = employeeInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink
            };
            // The English body is rendered before the Arabic one. Both replace the template text
            // on the returned DTO.
            templateNotificiation.Body = templateNotificiation.Body.RazorParse(medicalInsuranceRegisterRequestFields);
            templateNotificiation.Arabic_Body = templateNotificiation.Arabic_Body.RazorParse(medicalInsuranceRegisterRequestFields);
            return templateNotificiation;
        }
    }
}
