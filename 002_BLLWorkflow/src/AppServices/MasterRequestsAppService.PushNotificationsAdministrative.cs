/*
 * Builds localized mobile notification templates for six kinds of administrative request:
 * residence, medical inquiry, vehicle, maintenance, business-card printing and general. Each
 * private method reloads the request by its code through the matching repository and maps it to
 * WfMasterRequestDto. When MainType is above zero, it lifts the detail navigation from
 * ParentRequestNavigation. It then picks a template code from TemplateStatus, loads that template
 * for the request type, and gathers employee, signatory, receiver and signature-link values into a
 * per-kind fields object. Body and Arabic_Body are rendered from that object with RazorParse,
 * using the shared _mapper, _unitOfWork, current language setting and the helpers GetReceiverUser,
 * GetSignatureLink and GetEmployeeByUserType.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;


namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// Returns a rendered notification for a residence request, naming the residence type in
        /// the current language; the requester is resolved from CreatedBy rather than EmployeeCode.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForResidenceRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // Only MasterRequestCode is read from the incoming DTO; the parameter is then replaced
            // by the reloaded record, so every later value comes from the repository, not from the
            // caller.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.ResidenceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // A request with MainType above zero keeps its residence details on the parent
            // request, so they are copied up and the parent link is cleared; with MainType 0 the
            // reloaded details are used as they are.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.ResidenceRequestNavigations = masterRequest.ParentRequestNavigation.ResidenceRequestNavigations; masterRequest.ParentRequestNavigation = null; }

            // The residence type is looked up by the code stored on the detail record, which is
            // why the hoist above has to run first.
            var residenceType = _unitOfWork.ResidenceTypeRepo.GetById(masterRequest.ResidenceRequestNavigations.ResidenceTypeCode);
            // The creator's employee type is read with the manager and IND_Employee constants, and
            // GetEmployeeByUserType uses it to resolve the employee record from CreatedBy;
            // Convert.ToInt32 turns the stored creator id into the int that helper takes.
            var type = _unitOfWork.EmployeeRepo.GetEmployeeType((int)EmployeeType.Manager, (int)UserGroups.IND_Employee, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(type, (int)UserGroups.IND_Employee, Convert.ToInt32(masterRequest.CreatedBy));
            // Employee info is loaded by the resolved employee code in the current language.
            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            // Status picks the template: Rejected gives the refuse template, Accepted the accept
            // one, Suspend the suspend notification, and any other value, including one outside
            // these three, falls to the sending template; e.g. a status equal to Accepted yields
            // ResidenceRequestAccept.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.ResidenceRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.ResidenceRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.GeneralResidenceRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.ResidenceRequestSending
            };

            // The lookup is keyed by both notification type and RequestTypeCode, so one status can
            // map to different wording for different request types.
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            // The mapped DTO is the object whose Body fields are overwritten below and returned.
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);


            // Receiver names in Arabic and English come back through out parameters, filled from
            // the mailing list passed in.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            // The signature link is built from the request-type navigation and the request code,
            // defaulting to 0 when the code is null.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Both language variants of names go into one object so that the English and Arabic
            // bodies can each draw on the fields they need.
            var requestFields = new ResidenceRequestFields
            {
                ResidenceType = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? residenceType.Arabic_Name : residenceType.Name,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                RequestContent = masterRequest.Notes,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink,
            };

            // Both bodies are rendered from the same fields object; the template DTO itself is
            // mutated, so the returned value carries the rendered text.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }

        /// <summary>
        /// Returns a rendered notification for a medical inquiry request; the employee is taken
        /// from EmployeeCode, and the fields cover employee, department, section and position in
        /// both languages.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForMedicalInquiryRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {

            // As in the residence path, only the code from the input is used and the DTO is
            // replaced by the reloaded medical inquiry record.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MedicalInquiryRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // Child requests (MainType above zero) take their medical inquiry details from the
            // parent, and the parent reference is dropped afterwards.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.MedicalInquiryRequest = masterRequest.ParentRequestNavigation.MedicalInquiryRequest; masterRequest.ParentRequestNavigation = null; }

            // A null EmployeeCode becomes 0 through GetValueOrDefault before employee info is
            // fetched in the current language.
            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            // Same status-to-template rule as the other kinds: three named statuses map to refuse,
            // accept and suspend, and everything else maps to the sending template.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.MedicalInquiryRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.MedicalInquiryRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.MedicalInquiryRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.MedicalInquiryRequestSending
            };

            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);
            var InsuranceStatus = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // EmployeeCode is stored as a string because the fields object feeds text templates;
            // department, section and position come straight from the employee info in both
            // languages.
            var requestFields = new MedicalInquiryRequestFields
            {
                EmployeeName = empInfo.English_Name,
                EmployeeNameAr = empInfo.Arabic_Name,
                DepartmentName = empInfo.DepartmentName,
                DepartmentNameAr = empInfo.DepartmentNameAr,
                SectionName = empInfo.SectionName,
                SectionNameAr = empInfo.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = empInfo.PositionName,
                PositionNameAr = empInfo.PositionNameAr,
                EmployeeCode = empInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                RequestContent = masterRequest.Notes,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink,
            };

            // English and Arabic bodies are rendered in turn from the same fields object.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }

        /// <summary>
        /// Returns a rendered notification for a vehicle request, adding the requested time range
        /// from the vehicle details to the usual employee fields.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForVehicleRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The vehicle request is reloaded by code, replacing the caller's DTO.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.VehicleRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For child requests the vehicle details are lifted from the parent; the time fields
            // read below depend on this navigation being set.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.VehiclesRequestNavigations = masterRequest.ParentRequestNavigation.VehiclesRequestNavigations; masterRequest.ParentRequestNavigation = null; }

            // Employee info comes from EmployeeCode, with null treated as 0.
            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            // Rejected, Accepted and Suspend select their vehicle templates; any other status
            // selects the vehicle sending template.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.VehicleRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.VehicleRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.VehicleRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.VehicleRequestSending
            };

            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Besides the employee data, the vehicle fields carry the request's from and to times.
            var requestFields = new VehicleRequestFields
            {
                EmployeeName = empInfo.English_Name,
                EmployeeNameAr = empInfo.Arabic_Name,
                DepartmentName = empInfo.DepartmentName,
                DepartmentNameAr = empInfo.DepartmentNameAr,
                SectionName = empInfo.SectionName,
                SectionNameAr = empInfo.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestFromTime = masterRequest.VehiclesRequestNavigations.RequestFromTime.ToString(),
                RequestToTime = masterRequest.VehiclesRequestNavigations.RequestToTime.ToString(),

                PositionName = empInfo.PositionName,
                PositionNameAr = empInfo.PositionNameAr,
                EmployeeCode = empInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                RequestContent = masterRequest.Notes,
                ReceiverUserNameAr = ReceiverUserNameAr,
                ReceiverUserNameEn = ReceiverUserNameEn,
                SignatureLink = signatureLink,
            };

            // Both bodies are rendered and the mutated template DTO is returned.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }

        /// <summary>
        /// Returns a rendered notification for a maintenance request; like the residence path, the
        /// employee is found from CreatedBy, and the fields include the maintenance type name in
        /// both languages.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForMaintenanceRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The maintenance request is reloaded by code; later reads use this record, not the
            // input.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MaintenancesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // Child requests take their maintenance details from the parent; the type name lookup
            // below reaches through these details.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.MaintenancesRequestNavigations = masterRequest.ParentRequestNavigation.MaintenancesRequestNavigations; masterRequest.ParentRequestNavigation = null; }
            // The creator's employee type decides how GetEmployeeByUserType resolves the employee;
            // that employee's code is then used for the info lookup.
            var type = _unitOfWork.EmployeeRepo.GetEmployeeType((int)EmployeeType.Manager, (int)UserGroups.IND_Employee, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(type, (int)UserGroups.IND_Employee, Convert.ToInt32(masterRequest.CreatedBy));

            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employeeDto.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            // Status maps to the maintenance refuse, accept or suspend template, and any other
            // value maps to the sending template.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.MaintenanceRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.MaintenanceRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.MaintenanceRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.MaintenanceRequestSending
            };

            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // The maintenance type names are read from the nested type navigation on the details,
            // so both the details and that navigation must be loaded with the request.
            var requestFields = new MaintenanceRequestFields
            {
                MaintenanceTypeNameAr = masterRequest.MaintenancesRequestNavigations.WFMaintenanceTypeCodeNavigation.Arabic_Name,
                MaintenanceTypeNameEn = masterRequest.MaintenancesRequestNavigations.WFMaintenanceTypeCodeNavigation.Name,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = masterRequest.Notes,
                EmployeeName = empInfo.English_Name,
                EmployeeNameAr = empInfo.Arabic_Name,
                DepartmentName = empInfo.DepartmentName,
                DepartmentNameAr = empInfo.DepartmentNameAr,
                SectionName = empInfo.SectionName,
                SectionNameAr = empInfo.SectionNameAr,
                PositionName = empInfo.PositionName,
                PositionNameAr = empInfo.PositionNameAr,
                EmployeeCode = empInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = ReceiverUserNameEn,
                ReceiverUserNameAr = ReceiverUserNameAr,
                SignatureLink = signatureLink,
            };

            // Both bodies are rendered from the same fields and the template DTO is returned.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }

        /// <summary>
        /// Returns a rendered notification for a business-card printing request, adding the card
        /// quantity and card language to the employee fields; the employee info is keyed by
        /// EmployeeCode.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForPrintBusinessCardRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The print request is reloaded by code and replaces the incoming DTO.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.PrintBusinessCardRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // Child requests take their print details from the parent, which the quantity and
            // language lookups below read.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.PrintBusinessCardRequest = masterRequest.ParentRequestNavigation.PrintBusinessCardRequest; masterRequest.ParentRequestNavigation = null; }

            var type = _unitOfWork.EmployeeRepo.GetEmployeeType((int)EmployeeType.Manager, (int)UserGroups.IND_Employee, masterRequest.CreatedBy);
            var employeeDto = GetEmployeeByUserType(type, (int)UserGroups.IND_Employee, Convert.ToInt32(masterRequest.CreatedBy));

            // Employee info is fetched by EmployeeCode (0 when null) in the current language.
            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            // Status maps to the print refuse, accept or suspend template; any other value gives
            // the sending template.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.PrintBusinessCardRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.PrintBusinessCardRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.PrintBusinessCardRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.PrintBusinessCardRequestSending
            };
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            // The card language is matched in the lookup list by CardLanguageCode, and the first
            // entry with that code is taken to supply both language names.
            var cardLanguage = BLL.Workflow.Helper.LookupResources.GetCardLanguage().FirstOrDefault(x => x.LookupCode == masterRequest.PrintBusinessCardRequest.CardLanguageCode);

            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Quantity becomes a string for the template, and the card language is given in Arabic
            // and English from the matched lookup entry.
            var requestFields = new PrintBusinessCardRequestFields
            {
                Quantity = masterRequest.PrintBusinessCardRequest.Quantity.ToString(),
                CardLanguageAr = cardLanguage.LookupNameAr,
                CardLanguageEn = cardLanguage.LookupName,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = masterRequest.Notes,
                EmployeeName = empInfo.English_Name,
                EmployeeNameAr = empInfo.Arabic_Name,
                DepartmentName = empInfo.DepartmentName,
                DepartmentNameAr = empInfo.DepartmentNameAr,
                SectionName = empInfo.SectionName,
                SectionNameAr = empInfo.SectionNameAr,
                PositionName = empInfo.PositionName,
                PositionNameAr = empInfo.PositionNameAr,
                EmployeeCode = empInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = ReceiverUserNameEn,
                ReceiverUserNameAr = ReceiverUserNameAr,
                SignatureLink = signatureLink,
            };

            // Both language bodies are rendered and the template DTO is returned.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }

        /// <summary>
        /// Returns a rendered notification for a general request, adding the general request type
        /// name in both languages to the employee fields.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForGeneralRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The general request is reloaded by code, replacing the passed DTO.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.GeneralRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // Child requests take their general details from the parent, and the type names below
            // are read through those details.
            if (masterRequest != null && masterRequest.MainType > 0) { masterRequest.GeneralsRequestNavigations = masterRequest.ParentRequestNavigation.GeneralsRequestNavigations; masterRequest.ParentRequestNavigation = null; }

            // Employee info is taken from EmployeeCode, with null treated as 0.
            var empInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            // Status picks the general refuse, accept or suspend template, and any other value
            // picks the sending template.
            var notificationType = firebaseNotificationCommenDto.TemplateStatus switch
            {
                ((int)RequestsStatuses.Rejected) => (int)NotificationTemplateCodes.GeneralRequestRefuse,
                ((int)RequestsStatuses.Accepted) => (int)NotificationTemplateCodes.GeneralRequestAccept,
                ((int)RequestsStatuses.Suspend) => (int)NotificationTemplateCodes.GeneralRequestIsSuspendNotification,
                _ => (int)NotificationTemplateCodes.GeneralRequestSending
            };
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string ReceiverUserNameAr, out string ReceiverUserNameEn);
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest(notificationType, masterRequest.RequestTypeCode);
            var notificationTempalte = _mapper.Map<MobileNotificationTemplateDto>(template);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // The type name comes from the nested type navigation on the general details, in both
            // languages; unlike most kinds, no request date is placed in these fields.
            var requestFields = new GeneralRequestFields
            {
                GeneralRequestTypeName = masterRequest.GeneralsRequestNavigations.GeneralRequestTypeCodeNavigation.Name,
                GeneralRequestTypeNameAr = masterRequest.GeneralsRequestNavigations.GeneralRequestTypeCodeNavigation.Arabic_Name,
                EmployeeName = empInfo.English_Name,
                EmployeeNameAr = empInfo.Arabic_Name,
                DepartmentName = empInfo.DepartmentName,
                DepartmentNameAr = empInfo.DepartmentNameAr,
                SectionName = empInfo.SectionName,
                SectionNameAr = empInfo.SectionNameAr,
                PositionName = empInfo.PositionName,
                PositionNameAr = empInfo.PositionNameAr,
                EmployeeCode = empInfo.EmployeeCode.ToString(),
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = ReceiverUserNameEn,
                ReceiverUserNameAr = ReceiverUserNameAr,
                SignatureLink = signatureLink,
            };

            // Both bodies are rendered from the same fields, and the mutated template DTO is
            // returned to the caller.
            notificationTempalte.Body = notificationTempalte.Body.RazorParse(requestFields);
            notificationTempalte.Arabic_Body = notificationTempalte.Arabic_Body.RazorParse(requestFields);
            return notificationTempalte;
        }
    }
}
