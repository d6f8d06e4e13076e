/*
 * Builds the filled-in notification email for four kinds of workflow request (vehicle, medical
 * inquiry, residence and medical insurance registration) inside the partial
 * MasterRequestsAppService. Each private builder takes the same path. It reloads the request by
 * its code from the matching repository and maps it to a WfMasterRequestDto, and takes the detail
 * record from the parent request when MainType is above zero. It then resolves the creating
 * employee and their details, picks a template from emptype unless an explicit template code is
 * passed, renders the body with RazorParse and a request-specific field object, and may append an
 * employee name to the subject. All four share _unitOfWork, _mapper and the helpers
 * GetEmployeeByUserType, GetReceiverUser and GetSignatureLink.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Entities.BasicData;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// Builds the vehicle request email. Only MasterRequestCode is read from the passed
        /// masterRequest; every other request value comes from the reloaded record. emptype selects
        /// the template variant, signatoryEmployee falls back to the request creator when null, and
        /// lstMailAddresses supplies the receiver names.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForVehicleRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reassigns the parameter to a DTO mapped from the stored vehicle request, so later
            // changes land on that mapped object; a null MasterRequestCode is looked up as 0
            // through GetValueOrDefault.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.VehicleRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // When MainType is above zero, the vehicle details are taken from the parent request
            // and the parent navigation is then cleared; the field object below reads
            // VehiclesRequestNavigations directly, so this copy must come first.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)
                {
                    masterRequest.VehiclesRequestNavigations = masterRequest.ParentRequestNavigation.VehiclesRequestNavigations;
                    masterRequest.ParentRequestNavigation = null;
                }

            #region get Employee

            // Resolves the creator as a SpecificUser from CreatedBy; GetEmployeeByUserType turns
            // that result into the EmployeeDto that serves as the default signatory.
            var IDofEmployee = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy, "");
            EmployeeDto emp = GetEmployeeByUserType(IDofEmployee, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = new EmployeeDto();
                signatoryEmployee = emp;
            }
            // Unlike the other three builders, the employee details here come from the request's
            // own EmployeeCode (0 when null), not from the creator, and are read in the currently
            // configured language.
            var EmployeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(),
                            ApplicationContext.AppConfiguration.CurrentLanguage);
            #endregion

            #region get Email template
            EmailTemplateCodes emailTmplateType;
            // Maps emptype to a template kind: 2 gives VehicleRequestByAdminManager, 3 gives
            // VehicleRequestByManager, 4 gives VehicleRequestBySectionManager, and any other
            // value, such as 0 or 1, falls to VehicleRequestByMySelf.
            switch (emptype)
            {
                case 2:
                    emailTmplateType = EmailTemplateCodes.VehicleRequestByAdminManager;
                    break;
                case 3:


                    emailTmplateType = EmailTemplateCodes.VehicleRequestByManager;
                    break;
                case 4:
                    emailTmplateType = EmailTemplateCodes.VehicleRequestBySectionManager;
                    break;
                default:
                    emailTmplateType = EmailTemplateCodes.VehicleRequestByMySelf;
                    break;
            }

            #endregion

            #region Prepare Email Parameter

            EmailTemplate emailTemplate = null;

            // An explicit afterTrackEmailTemplateCode takes priority: the template is read by that
            // code alone, and neither the emptype choice nor the employee level is used. Otherwise
            // the lookup keys on template kind plus LevelCode, which must fit in a byte (0 to 255)
            // or Convert.ToByte throws.
            if (afterTrackEmailTemplateCode.HasValue)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTmplateType, Convert.ToByte(EmployeeInfo.LevelCode));

            // Body and Subject are rewritten on this mapped DTO, not on the entity returned by the
            // repository.
            EmailTemplateDto emailTemp = _mapper.Map<EmailTemplateDto>(emailTemplate);

            // Produces the Arabic and English receiver names that fill the ReceiverUserName fields
            // of the body.
            GetReceiverUser(lstMailAddresses, out string receiverNameAr, out string receiverNameEn);

            // The link is built from the request type navigation and the request code, with the
            // code defaulting to 0 when null.
            string signatureLinkStr = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            #endregion
            #region Replace Email Template Fields
            // Values that RazorParse substitutes into the body. Dates use the fixed yyyy-MM-dd
            // format, so a missing RequestDate renders as "0001-01-01", because GetValueOrDefault
            // yields DateTime.MinValue.
            VehicleRequestFields field = new VehicleRequestFields
            {
                EmployeeName = EmployeeInfo.English_Name
                                        , EmployeeNameAr = EmployeeInfo.Arabic_Name
                                        , DepartmentName = EmployeeInfo.DepartmentName
                                        , DepartmentNameAr = EmployeeInfo.DepartmentNameAr
                                        , SectionName = EmployeeInfo.SectionName
                                        , SectionNameAr = EmployeeInfo.SectionNameAr
                                        , RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd")
                                        , RequestFromTime = masterRequest.VehiclesRequestNavigations.RequestFromTime.ToString()
                                        , RequestToTime = masterRequest.VehiclesRequestNavigations.RequestToTime.ToString()
                                        , PositionName = EmployeeInfo.PositionName
                                        , PositionNameAr = EmployeeInfo.PositionNameAr
                                        , EmployeeCode = EmployeeInfo.EmployeeCode.ToString()
                                        , SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name
                                        , SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name
                                        , RequestContent = masterRequest.Notes
                                        , ReceiverUserNameAr = receiverNameAr
                                        , ReceiverUserNameEn = receiverNameEn
                                        , SignatureLink = signatureLinkStr
            };
            // Only the body goes through the template engine; the subject changes only through the
            // append step below.
            emailTemp.Body = emailTemp.Body.RazorParse(field);

            // SubjectAppendCode chooses which employee name to add. A subject "Request" with the
            // English_Name code becomes "Request " followed by the English name. A code that
            // matches neither case still adds one trailing space, giving "Request ".
            if (emailTemp.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;

                switch (emailTemp.SubjectAppendCode.Value)
                {
                    case (byte)SubjectAppendItems.Arabic_Name:
                        subjectAppend = EmployeeInfo.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.English_Name:
                        subjectAppend = EmployeeInfo.English_Name;
                        break;
                }
                emailTemp.Subject = emailTemp.Subject + " " + subjectAppend;
            }

            #endregion

            return emailTemp;
        }
        /// <summary>
        /// Builds the medical inquiry email by the same steps as the vehicle builder, reloading
        /// through MedicalInquiryRequestRepo and filling MedicalInquiryRequestFields, which carries
        /// no request times.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForMedicalInquiryRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads the stored inquiry by code; the passed DTO contributes nothing else.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MedicalInquiryRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null)

                if (masterRequest.MainType > 0)
                {
                    // For a child request (MainType above zero), the inquiry details come from the
                    // parent before its navigation is dropped.
                    masterRequest.MedicalInquiryRequest = masterRequest.ParentRequestNavigation.MedicalInquiryRequest;

                    masterRequest.ParentRequestNavigation = null;
                }
            #region get Employee

            var IDofEmployee = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy, "");
            EmployeeDto emp = GetEmployeeByUserType(IDofEmployee, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                // With no signatory given, the creator's EmployeeDto is used, so both signatory
                // names resolve to the creator's names.
                signatoryEmployee = emp;
            }
            // Employee details here are the creator's, so the template level and any subject name
            // follow whoever created the request.
            var EmployeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(emp.EmployeeCode,
                            ApplicationContext.AppConfiguration.CurrentLanguage);
            #endregion

            #region get Email template
            EmailTemplateCodes emailTmplateType;
            // Same mapping as the vehicle builder: 2, 3 and 4 select the admin manager, manager
            // and section manager variants, and any other value selects
            // MedicalInquiryRequestByMySelf.
            switch (emptype)
            {
                case 2:
                    emailTmplateType = EmailTemplateCodes.MedicalInquiryRequestByAdminManager;
                    break;
                case 3:
                    emailTmplateType = EmailTemplateCodes.MedicalInquiryRequestByManager;

                    break;
                case 4:
                    emailTmplateType = EmailTemplateCodes.MedicalInquiryRequestBySectionManager;
                    break;
                default:
                    emailTmplateType = EmailTemplateCodes.MedicalInquiryRequestByMySelf;
                    break;
            }

            #endregion

            #region Prepare Email Parameter

            EmailTemplate emailTemplate = null;

            // A supplied after-track code bypasses the kind and level lookup; without it,
            // LevelCode must convert to a byte.
            if (afterTrackEmailTemplateCode.HasValue)

                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTmplateType, Convert.ToByte(EmployeeInfo.LevelCode));

            EmailTemplateDto emailTemp = _mapper.Map<EmailTemplateDto>(emailTemplate);

            GetReceiverUser(lstMailAddresses, out string receiverNameAr, out string receiverNameEn);

            string signatureLinkStr = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion
            #region Replace Email Template Fields
            // Same employee, department, section and position values as the vehicle email, with
            // the request Notes as RequestContent.
            MedicalInquiryRequestFields field = new MedicalInquiryRequestFields
            {
                EmployeeName = EmployeeInfo.English_Name
                                        , EmployeeNameAr = EmployeeInfo.Arabic_Name
                                        , DepartmentName = EmployeeInfo.DepartmentName
                                        , DepartmentNameAr = EmployeeInfo.DepartmentNameAr
                                        , SectionName = EmployeeInfo.SectionName
                                        , SectionNameAr = EmployeeInfo.SectionNameAr
                                        , RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd")
                                        , PositionName = EmployeeInfo.PositionName
                                        , PositionNameAr = EmployeeInfo.PositionNameAr
                                        , EmployeeCode = EmployeeInfo.EmployeeCode.ToString()
                                        , SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name
                                        , SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name
                                        , RequestContent = masterRequest.Notes
                                        , ReceiverUserNameAr = receiverNameAr
                                        , ReceiverUserNameEn = receiverNameEn
                                        , SignatureLink = signatureLinkStr
            };
            emailTemp.Body = emailTemp.Body.RazorParse(field);

            // Appends the Arabic or English creator name to the subject, or only a space when the
            // code matches neither.
            if (emailTemp.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;

                switch (emailTemp.SubjectAppendCode.Value)
                {
                    case (byte)SubjectAppendItems.Arabic_Name:
                        subjectAppend = EmployeeInfo.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.English_Name:
                        subjectAppend = EmployeeInfo.English_Name;
                        break;
                }
                emailTemp.Subject = emailTemp.Subject + " " + subjectAppend;
            }

            #endregion

            return emailTemp;
        }
        /// <summary>
        /// Builds the residence request email. Its field object carries only request-level values
        /// plus the residence type name, though the subject append still uses the creator's names.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForResidenceRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads through ResidenceRequestRepo by code, replacing the caller's DTO for the
            // rest of the method.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.ResidenceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null)
                if (masterRequest.MainType > 0)
                {
                    // Child requests take their residence details from the parent, and the parent
                    // navigation is then cleared.
                    masterRequest.ResidenceRequestNavigations = masterRequest.ParentRequestNavigation.ResidenceRequestNavigations;

                    masterRequest.ParentRequestNavigation = null;
                }
            // Looks up the residence type from ResidenceTypeCode after the parent copy above, so a
            // child request uses its parent's residence type.
            ResidenceType residenceType = _unitOfWork.ResidenceTypeRepo.GetById(masterRequest.ResidenceRequestNavigations.ResidenceTypeCode);

            #region get Employee

            var IDofEmployee = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy, "");
            EmployeeDto emp = GetEmployeeByUserType(IDofEmployee, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = emp;
            }
            var EmployeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(emp.EmployeeCode,
                            ApplicationContext.AppConfiguration.CurrentLanguage);
            // Here the signature link is built before the template choice; it reads only the
            // request type and code, so its position has no effect on the result.
            string signatureLinkStr = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            #endregion

            #region get Email template
            EmailTemplateCodes emailTmplateType;
            // 2, 3 and 4 select the admin manager, manager and section manager residence
            // templates; any other emptype selects ResidenceRequestByMySelf.
            switch (emptype)
            {
                case 2:
                    emailTmplateType = EmailTemplateCodes.ResidenceRequestByAdminManager;
                    break;
                case 3:
                    emailTmplateType = EmailTemplateCodes.ResidenceRequestByManager;
                    break;
                case 4:
                    emailTmplateType = EmailTemplateCodes.ResidenceRequestBySectionManager;
                    break;
                default:
                    emailTmplateType = EmailTemplateCodes.ResidenceRequestByMySelf;
                    break;
            }

            #endregion

            #region Prepare Email Parameter

            EmailTemplate emailTemplate = null;

            // An explicit template code wins; otherwise the template comes from kind plus the
            // creator's LevelCode.
            if (afterTrackEmailTemplateCode.HasValue)

                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTmplateType, Convert.ToByte(EmployeeInfo.LevelCode));

            EmailTemplateDto emailTemp = _mapper.Map<EmailTemplateDto>(emailTemplate);


            GetReceiverUser(lstMailAddresses, out string receiverNameAr, out string receiverNameEn);
            #endregion
            #region Replace Email Template Fields
            // ResidenceType uses Arabic_Name when the current language is Arabic and Name for any
            // other language.
            ResidenceRequestFields field = new ResidenceRequestFields
            {
                ResidenceType = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? residenceType.Arabic_Name : residenceType.Name
                                        , RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd")
                                        , SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name
                                        , SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name
                                        , RequestContent = masterRequest.Notes
                                        , ReceiverUserNameAr = receiverNameAr
                                        , ReceiverUserNameEn = receiverNameEn
                                        , SignatureLink = signatureLinkStr
            };
            emailTemp.Body = emailTemp.Body.RazorParse(field);

            // Adds the creator's Arabic or English name to the subject as selected by
            // SubjectAppendCode.
            if (emailTemp.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;

                switch (emailTemp.SubjectAppendCode.Value)
                {
                    case (byte)SubjectAppendItems.Arabic_Name:
                        subjectAppend = EmployeeInfo.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.English_Name:
                        subjectAppend = EmployeeInfo.English_Name;
                        break;
                }
                emailTemp.Subject = emailTemp.Subject + " " + subjectAppend;
            }

            #endregion

            return emailTemp;
        }
        /// <summary>
        /// Builds the medical insurance registration email. Beyond the shared employee and request
        /// fields, it adds the Arabic and English names of the request's current insurance status.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForMedicalInsuranceRegisterRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads through MedicalInsuranceRequestRepo using only the incoming
            // MasterRequestCode.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MedicalInsuranceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            if (masterRequest != null)
                if (masterRequest.MainType > 0)
                {
                    // For a child request, the insurance record that holds the status code comes
                    // from the parent.
                    masterRequest.MedicalInsuranceRequest = masterRequest.ParentRequestNavigation.MedicalInsuranceRequest;

                    masterRequest.ParentRequestNavigation = null;
                }

            #region get Employee

            var IDofEmployee = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy, "");
            EmployeeDto emp = GetEmployeeByUserType(IDofEmployee, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = emp;
            }
            // Employee details are fetched for the creator in the current language and feed the
            // body fields, the level lookup and the subject name.
            var EmployeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(emp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            #endregion

            #region get Email template
            EmailTemplateCodes emailTmplateType;
            // 2, 3 and 4 select the admin manager, manager and section manager insurance
            // templates; any other value selects InsuranceRequestMedicalByMySelf.
            switch (emptype)
            {
                case 2:
                    emailTmplateType = EmailTemplateCodes.InsuranceRequestMedicalByAdminManager;
                    break;
                case 3:
                    emailTmplateType = EmailTemplateCodes.InsuranceRequestMedicalByManager;
                    break;
                case 4:
                    emailTmplateType = EmailTemplateCodes.InsuranceRequestMedicalBySectionManager;
                    break;
                default:
                    emailTmplateType = EmailTemplateCodes.InsuranceRequestMedicalByMySelf;
                    break;
            }

            #endregion

            #region Prepare Email Parameter

            EmailTemplate emailTemplate = null;

            // An after-track code short-circuits the kind and level lookup, as in the other
            // builders.
            if (afterTrackEmailTemplateCode.HasValue)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTmplateType, Convert.ToByte(EmployeeInfo.LevelCode));

            EmailTemplateDto emailTemp = _mapper.Map<EmailTemplateDto>(emailTemplate);

            GetReceiverUser(lstMailAddresses, out string receiverNameAr, out string receiverNameEn);

            string signatureLinkStr = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());


            // Loads the full status list once so that both the Arabic and English names of the
            // request's status can be picked from it in memory.
            List<MedicalInsuranceRequestStatus> medicalInsuranceRequestStatuses = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();

            #endregion

            #region Replace Email Template Fields
            // Both status names are found by matching MedicalInsuranceRequestStatusCode; when no
            // status matches, FirstOrDefault leaves them null. This field object sets no
            // RequestContent, so the request Notes are not passed to this body.
            MedicalInsuranceRegisterRequestFields field = new MedicalInsuranceRegisterRequestFields
            {
                MedicalInsuranceRequestStatusAr = medicalInsuranceRequestStatuses.Where(p => p.MedicalInsuranceRequestStatusCode == masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode)
                                                    .Select(p => p.Arabic_Name).FirstOrDefault()
                                        , MedicalInsuranceRequestStatusEn = medicalInsuranceRequestStatuses.Where(p => p.MedicalInsuranceRequestStatusCode == masterRequest.MedicalInsuranceRequest.MedicalInsuranceRequestStatusCode)
                                                    .Select(p => p.Name).FirstOrDefault()
                                        , EmployeeName = EmployeeInfo.English_Name
                                        , EmployeeNameAr = EmployeeInfo.Arabic_Name
                                        , DepartmentName = EmployeeInfo.DepartmentName
                                        , DepartmentNameAr = EmployeeInfo.DepartmentNameAr
                                        , SectionName = EmployeeInfo.SectionName
                                        , SectionNameAr = EmployeeInfo.SectionNameAr
                                        , RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd")
                                        , PositionName = EmployeeInfo.PositionName
                                        , PositionNameAr = EmployeeInfo.PositionNameAr
                                        , EmployeeCode = EmployeeInfo.EmployeeCode.ToString()
                                        , SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name
                                        , SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name
                                        , ReceiverUserNameAr = receiverNameAr
                                        , ReceiverUserNameEn = receiverNameEn
                                        , SignatureLink = signatureLinkStr
            };
            // Renders the body with the status, employee, signatory and receiver values set above.
            emailTemp.Body = emailTemp.Body.RazorParse(field);

            // Same subject rule: the chosen creator name is added after a space, and an unmatched
            // code adds only the space.
            if (emailTemp.SubjectAppendCode.HasValue)
            {
                string subjectAppend = string.Empty;

                switch (emailTemp.SubjectAppendCode.Value)
                {
                    case (byte)SubjectAppendItems.Arabic_Name:
                        subjectAppend = EmployeeInfo.Arabic_Name;
                        break;
                    case (byte)SubjectAppendItems.English_Name:
                        subjectAppend = EmployeeInfo.English_Name;
                        break;
                }
                emailTemp.Subject = emailTemp.Subject + " " + subjectAppend;
            }

            #endregion

            return emailTemp;
        }
    }
}
