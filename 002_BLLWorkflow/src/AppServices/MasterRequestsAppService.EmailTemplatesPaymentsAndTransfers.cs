/*
 * Builds the email text sent at a workflow step for five request kinds: medical insurance
 * cancellation, transfer, financial payment, HR financial payment and back to work. Each method
 * follows the same path. It reloads the master request by its code and resolves the employee who
 * created it along with that employee's info. It picks a template code from the recipient's
 * employee type unless an explicit template code is supplied, then loads and maps the template.
 * Finally it fills a request-specific field model, renders the body through RazorParse and may
 * append the creator's name to the subject. All state comes from the shared _unitOfWork
 * repositories and _mapper, plus helpers of this partial class or its base.
 */
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.RecruitRequests.Dto;
using Newtonsoft.Json;
using DALTATO.ExtensionMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using static DAL.Workflow.EnumLists;


namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// Returns the rendered template for a medical insurance cancellation notice; emptype picks
        /// the recipient variant, lstMailAddresses supplies receiver names, and a non-null
        /// afterTrackEmailTemplateCode overrides the emptype-based choice entirely.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForMedicalInsuranceCancelRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Only MasterRequestCode is read from the incoming object; the parameter is then
            // replaced by a freshly loaded and mapped copy, which does not affect the caller's
            // reference. A null code becomes 0 through GetValueOrDefault.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.MedicalInsuranceRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // A continued request (MainType greater than 0) keeps its medical insurance detail on
            // the parent request. That detail is copied onto this request so the status lookup
            // below reads it through the same property. The parent link is then cleared.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)// If Request is continued request
                {
                    masterRequest.MedicalInsuranceRequest = masterRequest.ParentRequestNavigation.MedicalInsuranceRequest;
                    masterRequest.ParentRequestNavigation = null;
                }
            // Resolves the request creator as an employee record; the result drives the employee
            // info used for the template level and every employee field in the body.
            var emp = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            EmployeeDto createdEmp = GetEmployeeByUserType(emp, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            // When no signatory is passed in, the creator stands in as the signatory, so the
            // signatory fields below are filled with the creator's names.
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdEmp;
            }
            // Employee info is fetched in the current application language and supplies names,
            // department, section, position and the level code used to choose the template.
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdEmp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplatesCodes;
            // Maps the recipient type to a template code; for example emptype equal to UnitManager
            // selects MedicalInsuranceCancelRequestToUnitManager, and any value not listed,
            // including 0, falls to the employee variant.
            switch (emptype)
            {
                case (int)WFEmployeeTypes.DirectManager:
                    emailTemplatesCodes = EmailTemplateCodes.MedicalInsuranceCancelRequestToManagers;
                    break;
                case (int)WFEmployeeTypes.UnitManager:
                    emailTemplatesCodes = EmailTemplateCodes.MedicalInsuranceCancelRequestToUnitManager;
                    break;
                case (int)WFEmployeeTypes.SectionManager:
                    emailTemplatesCodes = EmailTemplateCodes.MedicalInsuranceCancelRequestToSectionManager;
                    break;
                default:
                    emailTemplatesCodes = EmailTemplateCodes.MedicalInsuranceCancelRequestToEmployee;
                    break;
            }
            DAL.Workflow.Entities.EmailTemplate emailTemplate = null;
            EmailTemplateDto emailTemplateDTO;
            // An explicit template code wins. It is loaded by code alone, so neither emptype nor
            // the employee level affect the result. Without one, the template is looked up by type
            // code and level, and a null LevelCode is passed as 0.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplatesCodes, employeeInfo.LevelCode.GetValueOrDefault());
            }

            // The entity is mapped to a DTO whose Body and Subject are rewritten below, so the
            // stored template entity is not modified by this method.
            emailTemplateDTO = _mapper.Map<EmailTemplateDto>(emailTemplate);
            string receiverUserNameAr, receiverUserNameEn;
            // Fills the Arabic and English receiver display names from the mail address list
            // through the out parameters.
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);
            // The link is built from the request type navigation and the request code and is
            // embedded in the body through the SignatureLink field.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Loads all status rows and picks the Arabic and English names matching this request's
            // status code; if no row matches, FirstOrDefault leaves the name null.
            var medicalInsuranceRequestStatus = _unitOfWork.MedicalInsuranceRequestRepo.GetMedicalInsuranceRequestStatus();
            MedicalInsuranceRegisterRequestFields requestFields = new MedicalInsuranceRegisterRequestFields()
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
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            // The body is treated as a Razor template and rendered against the field model, so the
            // placeholders it uses must match property names of the model.
            emailTemplateDTO.Body = ExtentionMethods.RazorParse(emailTemplateDTO.Body, requestFields);
            // When the template carries a subject append code, one space and a name are appended.
            // For example, a subject of "Request approved" with EmployeeNameEn becomes "Request
            // approved " followed by the creator's English name.
            if (emailTemplateDTO.SubjectAppendCode != null)
            {
                string stringToAppendSub = string.Empty;

                switch ((SubjectAppendItems)emailTemplateDTO.SubjectAppendCode)
                {

                    case SubjectAppendItems.EmployeeNameAr:
                        stringToAppendSub = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        stringToAppendSub = employeeInfo.English_Name;
                        break;
                    // Any other append code leaves the string empty, so the subject still gains a
                    // single trailing space.
                    default:
                        break;
                }

                emailTemplateDTO.Subject += " " + stringToAppendSub;
            }
            return emailTemplateDTO;
        }
        /// <summary>
        /// Builds the transfer request notice in the same sequence as the medical insurance method.
        /// It uses the transfer repository, the transfer template codes, and a field model that
        /// omits request date, position, employee code and status.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForTransferRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads the request through the transfer repository by code; as above, the caller's
            // object contributes only its MasterRequestCode.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.TransferRequestFromDepartmentRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For a continued request, the transfer detail navigations are taken from the parent
            // and the parent link is cleared, matching the pattern of the other methods.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)// If Request is continued request
                {
                    masterRequest.TransferRequestNavigations = masterRequest.ParentRequestNavigation.TransferRequestNavigations;
                    masterRequest.ParentRequestNavigation = null;
                }
            var emp = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            EmployeeDto createdEmp = GetEmployeeByUserType(emp, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdEmp;
            }
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdEmp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplatesCodes;
            // DirectManager, UnitManager and SectionManager each get their own transfer template
            // code; every other value selects the employee template.
            switch (emptype)
            {
                case (int)WFEmployeeTypes.DirectManager:
                    emailTemplatesCodes = EmailTemplateCodes.TransferRequestGeneralFinalToManagers;
                    break;
                case (int)WFEmployeeTypes.UnitManager:
                    emailTemplatesCodes = EmailTemplateCodes.TransferRequestGeneralFinalToUnitManager;
                    break;
                case (int)WFEmployeeTypes.SectionManager:
                    emailTemplatesCodes = EmailTemplateCodes.TransferRequestGeneralFinalToSectionManager;
                    break;
                default:
                    emailTemplatesCodes = EmailTemplateCodes.TransferRequestGeneralFinalToEmployee;
                    break;
            }
            DAL.Workflow.Entities.EmailTemplate emailTemplate = null;
            EmailTemplateDto emailTemplateDTO;
            // A supplied afterTrackEmailTemplateCode bypasses the emptype mapping and the level
            // lookup; otherwise the template is chosen by code and the creator's level.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplatesCodes, employeeInfo.LevelCode.GetValueOrDefault());
            }
            
            emailTemplateDTO = _mapper.Map<EmailTemplateDto>(emailTemplate);

            string receiverUserNameAr, receiverUserNameEn;
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Only employee, department, section, signatory, receiver and link values are provided
            // to the template, so a transfer body can reference no other model fields.
            TransferRequestFields requestFields = new TransferRequestFields()
            {
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            emailTemplateDTO.Body = ExtentionMethods.RazorParse(emailTemplateDTO.Body, requestFields);
            // Subject handling matches the other methods: a space plus the Arabic or English
            // creator name, or just a space for any other append code.
            if (emailTemplateDTO.SubjectAppendCode != null)
            {
                string stringToAppendSub = string.Empty;

                switch ((SubjectAppendItems)emailTemplateDTO.SubjectAppendCode)
                {

                    case SubjectAppendItems.EmployeeNameAr:
                        stringToAppendSub = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        stringToAppendSub = employeeInfo.English_Name;
                        break;
                    default:
                        break;
                }

                emailTemplateDTO.Subject += " " + stringToAppendSub;
            }
            return emailTemplateDTO;
        }
        /// <summary>
        /// Builds the financial payment notice with the same flow as the transfer method. It uses
        /// the financial payment repository and the financial payment general template codes.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForFinancialPaymentRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The repository is cast to IMasterRequestCommonRepo to call GetById; the cast throws
            // InvalidCastException if the repository does not implement that interface.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(((IMasterRequestCommonRepo)_unitOfWork.FinancialPaymentRequestRepo).GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For a continued request, the financial payment navigations come from the parent
            // request and the parent link is then cleared.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)// If Request is continued request
                {
                    masterRequest.FinancialPaymentRequestNavigations = masterRequest.ParentRequestNavigation.FinancialPaymentRequestNavigations;
                    masterRequest.ParentRequestNavigation = null;
                }
            var emp = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            EmployeeDto createdEmp = GetEmployeeByUserType(emp, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdEmp;
            }
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdEmp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplatesCodes;
            // Manager types map to their financial payment variants, and any other emptype value
            // selects FinancialPaymentRequestGeneralToEmployee.
            switch (emptype)
            {
                case (int)WFEmployeeTypes.DirectManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentRequestGeneralToManagers;
                    break;
                case (int)WFEmployeeTypes.UnitManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentRequestGeneralToUnitManager;
                    break;
                case (int)WFEmployeeTypes.SectionManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentRequestGeneralToSectionManager;
                    break;
                default:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentRequestGeneralToEmployee;
                    break;
            }
            DAL.Workflow.Entities.EmailTemplate emailTemplate = null;
            EmailTemplateDto emailTemplateDTO;
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplatesCodes, employeeInfo.LevelCode.GetValueOrDefault());
            }            
            emailTemplateDTO = _mapper.Map<EmailTemplateDto>(emailTemplate);
            string receiverUserNameAr, receiverUserNameEn;
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // The field model carries the same values as the transfer model: employee, department
            // and section names, signatory, receiver names and the signature link.
            FinancialPaymentRequestFields requestFields = new FinancialPaymentRequestFields()
            {
                EmployeeName = employeeInfo.English_Name,
                EmployeeNameAr = employeeInfo.Arabic_Name,
                DepartmentName = employeeInfo.DepartmentName,
                DepartmentNameAr = employeeInfo.DepartmentNameAr,
                SectionName = employeeInfo.SectionName,
                SectionNameAr = employeeInfo.SectionNameAr,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            emailTemplateDTO.Body = ExtentionMethods.RazorParse(emailTemplateDTO.Body, requestFields);
            if (emailTemplateDTO.SubjectAppendCode != null)
            {
                string stringToAppendSub = string.Empty;

                switch ((SubjectAppendItems)emailTemplateDTO.SubjectAppendCode)
                {

                    case SubjectAppendItems.EmployeeNameAr:
                        stringToAppendSub = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        stringToAppendSub = employeeInfo.English_Name;
                        break;
                    default:
                        break;
                }

                emailTemplateDTO.Subject += " " + stringToAppendSub;
            }
            return emailTemplateDTO;
        }
        /// <summary>
        /// Builds the HR financial payment notice. Unlike the other methods, the body names an
        /// organisational unit (division, section or department) chosen by a configuration
        /// parameter rather than the creator's department and section.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForFinancialPaymentHrRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // As with the financial payment method, the repository is cast to
            // IMasterRequestCommonRepo to load the request by its code.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(((IMasterRequestCommonRepo)_unitOfWork.FinancialPaymentHrRequestRepo).GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // A continued request takes its HR financial payment navigations from the parent; the
            // hierarchy code read below then comes from that copied record.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)// If Request is continued request
                {
                    masterRequest.FinancialPaymentHrRequestNavigations = masterRequest.ParentRequestNavigation.FinancialPaymentHrRequestNavigations;
                    masterRequest.ParentRequestNavigation = null;
                }
            var emp = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            EmployeeDto createdEmp = GetEmployeeByUserType(emp, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdEmp;
            }
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdEmp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplatesCodes;
            // Manager types select the HR financial payment variants, and every other emptype
            // value selects FinancialPaymentHrRequestGeneralToEmployee.
            switch (emptype)
            {
                case (int)WFEmployeeTypes.DirectManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentHrRequestGeneralToManagers;
                    break;
                case (int)WFEmployeeTypes.UnitManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentHrRequestGeneralToUnitManager;
                    break;
                case (int)WFEmployeeTypes.SectionManager:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentHrRequestGeneralToSectionManager;
                    break;
                default:
                    emailTemplatesCodes = EmailTemplateCodes.FinancialPaymentHrRequestGeneralToEmployee;
                    break;
            }
            DAL.Workflow.Entities.EmailTemplate emailTemplate = null;
            EmailTemplateDto emailTemplateDTO;
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplatesCodes, employeeInfo.LevelCode.GetValueOrDefault());
            }
            
            emailTemplateDTO = _mapper.Map<EmailTemplateDto>(emailTemplate);
            string receiverUserNameAr, receiverUserNameEn;
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Reads the configured hierarchy type. The key passed is the enum member name, because
            // Convert.ToString on an enum value yields its name. The value is converted to an
            // integer and compared against the WFHirarchyTypeRealated members below.
            int createdByHierType = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFHirarchyTypeRealated)));

            // The model is filled property by property rather than in an initializer, because the
            // hierarchy names depend on the configured type.
            FinancialPaymentHrRequestFields requestFields = new FinancialPaymentHrRequestFields();
            // With the division setting, HirarchyCode on the request detail is looked up as a
            // division, and its English and Arabic names become the hierarchy names.
            if (createdByHierType == (byte)WFHirarchyTypeRealated.CreatedFromDivision)
            {

                Division division = _unitOfWork.WfCommenRepo.GetDivision(masterRequest.FinancialPaymentHrRequestNavigations.HirarchyCode);
                requestFields.HirarchyName = division.Name;
                requestFields.HirarchyNameAr = division.ArabicName;
            }
            // With the section setting, the same HirarchyCode is looked up as a section code
            // instead.
            if (createdByHierType == (byte)WFHirarchyTypeRealated.CreatedFromSection)
            {

                Section section = _unitOfWork.WfCommenRepo.GetSectionByCode(masterRequest.FinancialPaymentHrRequestNavigations.HirarchyCode);
                requestFields.HirarchyName = section.Name;
                requestFields.HirarchyNameAr = section.ArabicName;
            }
            // With the department setting, HirarchyCode is looked up as a department. If the
            // configured value matches none of the three checks, HirarchyName and HirarchyNameAr
            // stay null.
            if (createdByHierType == (byte)WFHirarchyTypeRealated.CreatedFromDepartment)
            {
                Department department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(masterRequest.FinancialPaymentHrRequestNavigations.HirarchyCode);
                requestFields.HirarchyName = department.Name;
                requestFields.HirarchyNameAr = department.ArabicName;
            }
            // Employee, department and position fields are not set here, so an HR payment template
            // can only rely on the hierarchy, signatory, receiver and link values.
            requestFields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            requestFields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            requestFields.ReceiverUserNameAr = receiverUserNameAr;
            requestFields.ReceiverUserNameEn = receiverUserNameEn;
            requestFields.SignatureLink = signatureLink;

            emailTemplateDTO.Body = ExtentionMethods.RazorParse(emailTemplateDTO.Body, requestFields);
            // The creator's employee info is still used for the subject suffix, even though the
            // body does not carry employee fields.
            if (emailTemplateDTO.SubjectAppendCode != null)
            {
                string stringToAppendSub = string.Empty;

                switch ((SubjectAppendItems)emailTemplateDTO.SubjectAppendCode)
                {

                    case SubjectAppendItems.EmployeeNameAr:
                        stringToAppendSub = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        stringToAppendSub = employeeInfo.English_Name;
                        break;
                    default:
                        break;
                }

                emailTemplateDTO.Subject += " " + stringToAppendSub;
            }
            return emailTemplateDTO;
        }
        /// <summary>
        /// Builds the back-to-work notice with the same flow. Its field model adds request date and
        /// position to the employee, department and section values.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForBackToWorkRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads the request through the back-to-work repository by code, replacing the
            // incoming object as the other methods do.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.BackToWorkRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For a continued request, the back-to-work detail is read from the parent request and
            // the parent link is cleared.
            if (masterRequest != null)
                if (masterRequest.MainType > 0)// If Request is continued request
                {
                    masterRequest.BackToWorkRequest = masterRequest.ParentRequestNavigation.BackToWorkRequest;
                    masterRequest.ParentRequestNavigation = null;
                }
            var emp = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            EmployeeDto createdEmp = GetEmployeeByUserType(emp, (byte)RequestType.MedicalInsurance, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdEmp;
            }
            EmployeeInfo employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdEmp.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplatesCodes;
            // UnitManager has its own template code, and any value not listed selects
            // BackToWorkRequestToEmployee.
            switch (emptype)
            {
                case (int)WFEmployeeTypes.DirectManager:
                    emailTemplatesCodes = EmailTemplateCodes.BackToWorkRequestToManagers;
                    break;
                case (int)WFEmployeeTypes.UnitManager:
                    emailTemplatesCodes = EmailTemplateCodes.BackToWorkRequestToUnitManager;
                    break;
                case (int)WFEmployeeTypes.SectionManager:
                    emailTemplatesCodes = EmailTemplateCodes.BackToWorkRequestToManagers;
                    break;
                default:
                    emailTemplatesCodes = EmailTemplateCodes.BackToWorkRequestToEmployee;
                    break;
            }
            DAL.Workflow.Entities.EmailTemplate emailTemplate = null;
            EmailTemplateDto emailTemplateDTO;
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplatesCodes, employeeInfo.LevelCode.GetValueOrDefault());
            }            
            emailTemplateDTO = _mapper.Map<EmailTemplateDto>(emailTemplate);
            string receiverUserNameAr, receiverUserNameEn;
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // RequestDate is formatted as yyyy-MM-dd, so a request dated 5 March 2024 renders as
            // 2024-03-05, and a missing date renders as 0001-01-01.
            BackToWorkRequestFields requestFields = new BackToWorkRequestFields()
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
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserNameAr,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };
            emailTemplateDTO.Body = ExtentionMethods.RazorParse(emailTemplateDTO.Body, requestFields);
            // The subject suffix follows the shared rule: a space is always added when an append
            // code is present, followed by the Arabic or English name only for those two codes.
            if (emailTemplateDTO.SubjectAppendCode != null)
            {
                string stringToAppendSub = string.Empty;

                switch ((SubjectAppendItems)emailTemplateDTO.SubjectAppendCode)
                {

                    case SubjectAppendItems.EmployeeNameAr:
                        stringToAppendSub = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEn:
                        stringToAppendSub = employeeInfo.English_Name;
                        break;
                    default:
                        break;
                }

                emailTemplateDTO.Subject += " " + stringToAppendSub;
            }
            // The returned DTO carries the rendered body and the final subject; the caller decides
            // how and to whom the email is sent.
            return emailTemplateDTO;
        }
    }
}
