/*
 * Builds the rendered email subject and body for workflow notifications on time-sheet, purchases,
 * scholarship, consolidated-purchases and employee-delegation requests. Each of the five private
 * methods follows the same path. It reloads the request by its code, resolves the creating
 * employee and their details, and picks a template, either from an explicit code or from the
 * recipient-type byte plus the creator's level. It then maps the template to an EmailTemplateDto,
 * fills a request-specific fields model, renders the body with RazorParse, and may append the
 * creator's name to the subject. All five share _unitOfWork, _mapper and the base-class helpers
 * GetEmployeeByUserType, GetReceiverUser and GetSignatureLink.
 */
using AutoMapper;
using System.Collections.Generic;

using BLL.Workflow.Helper;

using DAL.Workflow;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;

using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.PurchasesRequests.Dto;
using DALTATO.ArchitectureBase;
using DALTATO.Encryption;

using System.Net.Mail;

using BLL.Workflow._IAppServices;



namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// returning email body and email subject as strings
        /// صمم البريد الاكتروني للرسائل الاعلامية عند استعلام الموظف عن طلبه
        /// </summary>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForTimeSheetRequest(   WfMasterRequestDto                  masterRequest,
                                                                        byte                                emptype,
                                                                        EmployeeDto                         signatoryEmployee,
                                                                        List<EmployeeDto>                   lstMailAddresses,
                                                                        int?                                afterTrackEmailTemplateCode = null)
        {
            // The caller's DTO supplies only its MasterRequestCode, and the stored record is read
            // from the time-sheet repository. GetValueOrDefault turns a null code into 0, so a
            // request with no code is looked up as id 0.
            var requestEntityObj = _unitOfWork.TimeSheetRequestDetailRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());

            // Reassigning the parameter drops every value the caller put on it, so all later reads
            // come from the stored record. The mapping is declared from WfMasterRequest, so the
            // repository result is handled as a master request entity.
            masterRequest = this._mapper.Map<WfMasterRequest, WfMasterRequestDto>(requestEntityObj);

            // When MainType is above zero, the time-sheet detail is taken from
            // ParentRequestNavigation and placed on the request itself, and the parent navigation
            // is then cleared. Later code can then read TimeSheetRequestDetail directly. The null
            // check guards only this block.
            if(masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.TimeSheetRequestDetail = masterRequest.ParentRequestNavigation.TimeSheetRequestDetail;
                masterRequest.ParentRequestNavigation = null;
            }

            // The creator's employee type is resolved first because GetEmployeeByUserType needs it
            // as employeeTypeId to find the EmployeeDto for the same CreatedBy user under
            // UserTypes.SpecificUser.
            var                     creatorEmpType      = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var                     createdByEmployee   = GetEmployeeByUserType(employeeTypeId: creatorEmpType, userType: (int)UserTypes.SpecificUser, userId: masterRequest.CreatedBy);

            if(signatoryEmployee == null)
            {
                // When the caller names no signatory, the request's creator is used in its place.
                signatoryEmployee = createdByEmployee;
            }

            // Loads the creator's full employee record in the current application language. It
            // supplies the names, department, section and position in the fields model, the
            // LevelCode used to choose the template, and the names used for subject appending.
            var                     emp                 = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdByEmployee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes      empTemplateCode;

            // Maps the recipient-type byte to a template type: 2 gives
            // HrManagerTimeSheetAllowance, 3 gives HrUserTimeSheetAllowance and 4 gives
            // BranchManagerTimeSheetAllowance. Every other value, including 0 and 1, falls to
            // TimeSheetRequestStatusForEmployee. Example: emptype 3 selects
            // HrUserTimeSheetAllowance.
            switch(emptype)
            {
                case 2:    // مدير الموارد البشرية
                    empTemplateCode = EmailTemplateCodes.HrManagerTimeSheetAllowance;
                    break;
                case 3:    // مستخدم الموارد البشرية
                    empTemplateCode = EmailTemplateCodes.HrUserTimeSheetAllowance;
                    break;
                case 4:    //  مدير الفرع
                    empTemplateCode = EmailTemplateCodes.BranchManagerTimeSheetAllowance;
                    break;
                default:                                                // الموظف المعني
                    empTemplateCode = EmailTemplateCodes.TimeSheetRequestStatusForEmployee;
                    break;
            }
#region Get email template

            EmailTemplate           emailTemplate       = null;

            // A non-null afterTrackEmailTemplateCode overrides the role-based choice: the template
            // is fetched by that code alone, and empTemplateCode and the creator's level are
            // ignored. Otherwise the template is matched on type code and the creator's LevelCode,
            // with a missing level read as 0 and no general type code.
            if (afterTrackEmailTemplateCode != null)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate(  templateTypeCode:       (int)empTemplateCode,
                                                                            levelCode:              emp.LevelCode.GetValueOrDefault(),
                                                                            generalTypeCode:        null);

                
            // AutoMapper creates a new EmailTemplateDto from the template. The Body and Subject
            // assignments below therefore change this DTO, not the EmailTemplate object from the
            // repository.
            var                     bodyAndSubject      = this._mapper.Map<EmailTemplateDto>(emailTemplate);

#endregion


            // Gets the receiver's Arabic and English names from the mailing list, for the
            // ReceiverUserName fields of the model.
            GetReceiverUser(lstMailAddresses, out string receiverUserAr, out string receiverUserEn);

            // The signature link is built from the request-type navigation and the request code,
            // and goes into SignatureLink for the template to render.
            var                     sLink               = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());



            // This object is the Razor model for the body, so each property the template reads
            // must be set here. A null RequestDate becomes DateTime.MinValue and renders as
            // 0001-01-01. Signatory names are taken from the creator, not from signatoryEmployee.
            var requestFields = new TimeSheetRequestFields
            {
                // بيانات مقدم الطلب
                EmployeeName = emp.English_Name,
                EmployeeNameAr = emp.Arabic_Name,
                DepartmentName = emp.DepartmentName,
                DepartmentNameAr = emp.DepartmentNameAr,
                SectionName = emp.SectionName,
                SectionNameAr = emp.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = emp.PositionName,
                PositionNameAr = emp.PositionNameAr,
                EmployeeCode = emp.EmployeeCode.ToString(),

                // من سيعتمد الطلب
                SignatoryName = createdByEmployee.English_Name,
                SignatoryNameAr = createdByEmployee.Arabic_Name,

                // لغة المستلم
                ReceiverUserNameAr = receiverUserAr,
                ReceiverUserNameEn = receiverUserEn,

                // link
                SignatureLink = sLink
            };

#region render model

            // RazorParse renders the stored body with requestFields as its model, and the rendered
            // text replaces the template text on the DTO.
            bodyAndSubject.Body = bodyAndSubject.Body.RazorParse(requestFields);
            
            // A non-null SubjectAppendCode appends the creator's name to the subject after one
            // space. Example: subject "Request update" with CreatorNameEnglish and creator "Sam
            // Lee" becomes "Request update Sam Lee". Any other code leaves appendToSubject empty,
            // so the subject only gains a trailing space.
            if (bodyAndSubject.SubjectAppendCode != null)
            {
                string  appendToSubject         = string.Empty;

                switch ((SubjectAppendItems)bodyAndSubject.SubjectAppendCode)
                {
                    case SubjectAppendItems.CreatorNameArabic:
                        appendToSubject = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.CreatorNameEnglish:
                        appendToSubject = emp.English_Name;
                        break;
                }

                bodyAndSubject.Subject = bodyAndSubject.Subject + " " + appendToSubject;
            }

#endregion

            // The returned DTO carries the rendered body and the final subject; sending it is left
            // to the caller.
            return bodyAndSubject;
        }

        /// <summary>
        /// returning email body and email subject as strings
        /// صمم البريد الاكتروني للرسائل الاعلامية عند استعلام الموظف عن طلبه
        /// </summary>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForPurchasesRequest(   WfMasterRequestDto  masterRequest,
                                                                        byte                emptype,
                                                                        EmployeeDto         signatoryEmployee,
                                                                        List<EmployeeDto>   lstMailAddresses,
                                                                        int?                afterTrackEmailTemplateCode = null)
        {
            // Reloads the purchases request by code through the purchases repository. As in the
            // other builders, the caller's DTO contributes only its code.
            var requestEntityObj = _unitOfWork.PurchasesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());

            masterRequest = this._mapper.Map<WfMasterRequest, WfMasterRequestDto>(requestEntityObj);

            // For a request with MainType above zero, the PurchasesRequest detail is taken from
            // the parent request and the parent navigation is cleared afterwards.
            if(masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.PurchasesRequest = masterRequest.ParentRequestNavigation.PurchasesRequest;
                masterRequest.ParentRequestNavigation = null;
            }
            
            // The creator is resolved in two steps, employee type then EmployeeDto, both keyed on
            // CreatedBy with UserTypes.SpecificUser.
            var                     creatorEmpType      = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var                     createdByEmployee   = GetEmployeeByUserType(employeeTypeId: creatorEmpType, userType: (int)UserTypes.SpecificUser, userId: masterRequest.CreatedBy);

            if(signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            // The creator's details in the current language feed the model fields, the template
            // level lookup and the subject suffix.
            var                     emp                 = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdByEmployee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes      empTemplateCode;

            // Recipient type 2 maps to PurchasesManagerPurchasesRequest, 3 to
            // ProcurementOfficerPurchasesRequest and 4 to SectionManagerPurchasesRequest. Any
            // other byte gets PurchasesRequestStatusForEmployee.
            switch(emptype)
            {
                case 2:    // مدير مشتريات
                    empTemplateCode = EmailTemplateCodes.PurchasesManagerPurchasesRequest;
                    break;
                case 3:    // موظف مشتريات
                    empTemplateCode = EmailTemplateCodes.ProcurementOfficerPurchasesRequest;
                    break;
                case 4:    //  مدير القسم
                    empTemplateCode = EmailTemplateCodes.SectionManagerPurchasesRequest;
                    break;
                default:                                                    // الموظف المعني
                    empTemplateCode = EmailTemplateCodes.PurchasesRequestStatusForEmployee;
                    break;
            }
#region Get email template

            EmailTemplate           emailTemplate       = null;

            // An explicit template code bypasses the role and level selection entirely; without
            // one, the template for empTemplateCode at the creator's level is used, with a null
            // level treated as 0.
            if (afterTrackEmailTemplateCode != null)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate(  templateTypeCode:       (int)empTemplateCode,
                                                                            levelCode:              emp.LevelCode.GetValueOrDefault(),
                                                                            generalTypeCode:        null);

                
            // Body and subject edits below apply to this mapped DTO.
            var                     bodyAndSubject      = this._mapper.Map<EmailTemplateDto>(emailTemplate);

#endregion


            GetReceiverUser(lstMailAddresses, out string receiverUserAr, out string receiverUserEn);

            // The link is built from the reloaded request's type navigation and code, not from the
            // caller's original DTO.
            var                     sLink               = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());



            // RequestContent here carries the request's Notes; the other fields match the
            // time-sheet model. Signatory names again come from the creator.
            var requestFields = new PurchasesRequestFields
            {
                // بيانات مقدم الطلب
                EmployeeName = emp.English_Name,
                EmployeeNameAr = emp.Arabic_Name,
                DepartmentName = emp.DepartmentName,
                DepartmentNameAr = emp.DepartmentNameAr,
                SectionName = emp.SectionName,
                SectionNameAr = emp.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = masterRequest.Notes,
                PositionName = emp.PositionName,
                PositionNameAr = emp.PositionNameAr,
                EmployeeCode = emp.EmployeeCode.ToString(),

                // من سيعتمد الطلب
                SignatoryName = createdByEmployee.English_Name,
                SignatoryNameAr = createdByEmployee.Arabic_Name,

                // لغة المستلم
                ReceiverUserNameAr = receiverUserAr,
                ReceiverUserNameEn = receiverUserEn,

                // link
                SignatureLink = sLink
            };

#region render model

            // The body must be rendered after requestFields is fully built, because RazorParse
            // reads the model at this call.
            bodyAndSubject.Body = bodyAndSubject.Body.RazorParse(requestFields);
            
            // The subject suffix is the creator's Arabic or English name per SubjectAppendCode; an
            // unmatched code adds just a space.
            if (bodyAndSubject.SubjectAppendCode != null)
            {
                string  appendToSubject         = string.Empty;

                switch ((SubjectAppendItems)bodyAndSubject.SubjectAppendCode)
                {
                    case SubjectAppendItems.CreatorNameArabic:
                        appendToSubject = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.CreatorNameEnglish:
                        appendToSubject = emp.English_Name;
                        break;
                }

                bodyAndSubject.Subject = bodyAndSubject.Subject + " " + appendToSubject;
            }

#endregion

            return bodyAndSubject;
        }

        /// <summary>
        /// returning email body and email subject as strings
        /// صمم البريد الاكتروني للرسائل الاعلامية عند استعلام الموظف عن طلبه
        /// </summary>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForScholarshipRequest( WfMasterRequestDto  masterRequest,
                                                                        byte                emptype,
                                                                        EmployeeDto         signatoryEmployee,
                                                                        List<EmployeeDto>   lstMailAddresses,
                                                                        int?                afterTrackEmailTemplateCode = null)
        {
            // Reloads the scholarship request by code through the scholarship repository.
            var requestEntityObj = _unitOfWork.ScholarshipRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());

            masterRequest = this._mapper.Map<WfMasterRequest, WfMasterRequestDto>(requestEntityObj);

            // With MainType above zero, the ScholarshipRequest detail comes from the parent
            // request; every scholarship field below reads masterRequest.ScholarshipRequest.
            if(masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.ScholarshipRequest = masterRequest.ParentRequestNavigation.ScholarshipRequest;
                masterRequest.ParentRequestNavigation = null;
            }

            var                     creatorEmpType      = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var                     createdByEmployee   = GetEmployeeByUserType(employeeTypeId: creatorEmpType, userType: (int)UserTypes.SpecificUser, userId: masterRequest.CreatedBy);

            if(signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            var                     emp                 = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdByEmployee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes      empTemplateCode;

            // The role order differs from the time-sheet builder: 2 maps to
            // HrPersonOfScholarshipRequest, 3 to HrManagerOfScholarshipRequest and 4 to
            // AuthorizedSignatoryOfScholarshipRequest. Any other value falls to
            // ScholarshipRequestStatusForEmployee.
            switch(emptype)
            {
                case 2:    // موظف الموارد البشرية
                    empTemplateCode = EmailTemplateCodes.HrPersonOfScholarshipRequest;
                    break;
                case 3:    // مدير الموارد البشرية
                    empTemplateCode = EmailTemplateCodes.HrManagerOfScholarshipRequest;
                    break;
                case 4:    //  المفوض بالتوقيع
                    empTemplateCode = EmailTemplateCodes.AuthorizedSignatoryOfScholarshipRequest;
                    break;
                default:                                                    // الموظف المعني
                    empTemplateCode = EmailTemplateCodes.ScholarshipRequestStatusForEmployee;
                    break;
            }
#region Get email template

            EmailTemplate           emailTemplate       = null;

            // As in the other builders, a supplied afterTrackEmailTemplateCode takes precedence
            // over the level-based lookup.
            if (afterTrackEmailTemplateCode != null)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate(  templateTypeCode:       (int)empTemplateCode,
                                                                            levelCode:              emp.LevelCode.GetValueOrDefault(),
                                                                            generalTypeCode:        null);

                
            var                     bodyAndSubject      = this._mapper.Map<EmailTemplateDto>(emailTemplate);

#endregion


            GetReceiverUser(lstMailAddresses, out string receiverUserAr, out string receiverUserEn);

            var                     sLink               = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());



            // Scholarship type, school title and year come from the ScholarshipRequest
            // navigations. Both signatory and receiver names are taken from signatoryEmployee,
            // which after the earlier fallback is the passed signatory or the creator. The null
            // checks return empty strings instead of failing.
            var requestFields = new ScholarshipRequestFields
            {
                ScholarshipTypeAr = masterRequest.ScholarshipRequest.ScholarshipTypeCodeNavigation.Arabic_Name,
                ScholarshipTypeEn = masterRequest.ScholarshipRequest.ScholarshipTypeCodeNavigation.Name,
                FacultyAr = masterRequest.ScholarshipRequest.SchoolTitleTypeCodeNavigation.Arabic_Name,
                FacultyEn = masterRequest.ScholarshipRequest.SchoolTitleTypeCodeNavigation.Name,
                Year = masterRequest.ScholarshipRequest.Year.ToString(),
                
                // بيانات مقدم الطلب
                EmployeeName = emp.English_Name,
                EmployeeNameAr = emp.Arabic_Name,
                DepartmentName = emp.DepartmentName,
                DepartmentNameAr = emp.DepartmentNameAr,
                SectionName = emp.SectionName,
                SectionNameAr = emp.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = emp.PositionName,
                PositionNameAr = emp.PositionNameAr,
                EmployeeCode = emp.EmployeeCode.ToString(),

                // من سيعتمد الطلب
                SignatoryName       = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr     = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                // لغة المستلم
                ReceiverUserNameEn  = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                ReceiverUserNameAr  = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                // link
                SignatureLink = sLink
            };

            // The relative type is optional. With a code, its names are looked up by that code;
            // without one, both names are set to empty strings, so the template renders blanks.
            if(masterRequest.ScholarshipRequest.RelativeTypeCode != null)
            {
                var relativeType = _unitOfWork.WfCommenRepo.GetRelativeTypeByCode(masterRequest.ScholarshipRequest.RelativeTypeCode.GetValueOrDefault());
                requestFields.RelativeTypeAr = relativeType.Arabic_Name;
                requestFields.RelativeTypeEn = relativeType.Name;
            }
            else
            {
                requestFields.RelativeTypeAr = string.Empty;
                requestFields.RelativeTypeEn = string.Empty;
            }

            // These fields are assigned after construction but still before RazorParse, so they
            // are present when the body is rendered.
            requestFields.RelativeName = masterRequest.ScholarshipRequest.RelativeName;
            requestFields.ProgramAr = masterRequest.ScholarshipRequest.ProgramTitleTypeCodeNavigation.Arabic_Name;
            requestFields.ProgramEn = masterRequest.ScholarshipRequest.ProgramTitleTypeCodeNavigation.Name;

#region render model

            // Renders the scholarship body with the completed model, including the relative and
            // program fields set just above.
            bodyAndSubject.Body = bodyAndSubject.Body.RazorParse(requestFields);
            
            // Same subject rule as the other builders: the creator's name in the chosen language
            // is appended after a space when SubjectAppendCode is set.
            if (bodyAndSubject.SubjectAppendCode != null)
            {
                string  appendToSubject         = string.Empty;

                switch ((SubjectAppendItems)bodyAndSubject.SubjectAppendCode)
                {
                    case SubjectAppendItems.CreatorNameArabic:
                        appendToSubject = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.CreatorNameEnglish:
                        appendToSubject = emp.English_Name;
                        break;
                }

                bodyAndSubject.Subject = bodyAndSubject.Subject + " " + appendToSubject;
            }

#endregion

            return bodyAndSubject;
        }

        /// <summary>
        /// returning email body and email subject as strings
        /// صمم البريد الاكتروني للرسائل الاعلامية عند استعلام الموظف عن طلبه
        /// </summary>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForConslidatedPurchasesRequest(   WfMasterRequestDto  masterRequest,
                                                                        byte                emptype,
                                                                        EmployeeDto         signatoryEmployee,
                                                                        List<EmployeeDto>   lstMailAddresses,
                                                                        int?                afterTrackEmailTemplateCode = null)
        {
            // Reloads the consolidated purchases request by code through its own repository.
            var requestEntityObj = _unitOfWork.ConslidatedPurchasesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());

            masterRequest = this._mapper.Map<WfMasterRequest, WfMasterRequestDto>(requestEntityObj);

            // For MainType above zero, ConslidatedPurchasesRequest is copied from the parent
            // request, and the parent navigation is then set to null.
            if(masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.ConslidatedPurchasesRequest = masterRequest.ParentRequestNavigation.ConslidatedPurchasesRequest;
                masterRequest.ParentRequestNavigation = null;
            }
            
            // Both lookups key on CreatedBy, so the creator, not the current user, is the
            // applicant shown in the email.
            var                     creatorEmpType      = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var                     createdByEmployee   = GetEmployeeByUserType(employeeTypeId: creatorEmpType, userType: (int)UserTypes.SpecificUser, userId: masterRequest.CreatedBy);

            if(signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            var                     emp                 = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdByEmployee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes      empTemplateCode;

            // Recipient type 2 maps to ManagerOfConslidatedPurchasesRequest, 3 to
            // ProcurementOfficerOfConslidatedPurchasesRequest and 4 to
            // SectionManagerOfConslidatedPurchasesRequest. Any other value gives
            // ConslidatedPurchasesRequestStatusForEmployee.
            switch(emptype)
            {
                case 2:    // مدير مشتريات
                    empTemplateCode = EmailTemplateCodes.ManagerOfConslidatedPurchasesRequest;
                    break;
                case 3:    // موظف مشتريات
                    empTemplateCode = EmailTemplateCodes.ProcurementOfficerOfConslidatedPurchasesRequest;
                    break;
                case 4:    //  مدير القسم
                    empTemplateCode = EmailTemplateCodes.SectionManagerOfConslidatedPurchasesRequest;
                    break;
                default:                                                                // الموظف المعني
                    empTemplateCode = EmailTemplateCodes.ConslidatedPurchasesRequestStatusForEmployee;
                    break;
            }
#region Get email template

            EmailTemplate           emailTemplate       = null;

            // The explicit template code wins when present; otherwise the role template is matched
            // at the creator's level.
            if (afterTrackEmailTemplateCode != null)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate(  templateTypeCode:       (int)empTemplateCode,
                                                                            levelCode:              emp.LevelCode.GetValueOrDefault(),
                                                                            generalTypeCode:        null);

                
            var                     bodyAndSubject      = this._mapper.Map<EmailTemplateDto>(emailTemplate);

#endregion


            // Receiver names come from the mailing list and are set on the model below.
            GetReceiverUser(lstMailAddresses, out string receiverUserAr, out string receiverUserEn);

            var                     sLink               = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());



            // Holds the same applicant, signatory, receiver and link fields as the time-sheet
            // model, with no request-specific detail fields. Signatory names come from the
            // creator.
            var requestFields = new ConslidatedPurchasesRequestFields
            {
                // بيانات مقدم الطلب
                EmployeeName = emp.English_Name,
                EmployeeNameAr = emp.Arabic_Name,
                DepartmentName = emp.DepartmentName,
                DepartmentNameAr = emp.DepartmentNameAr,
                SectionName = emp.SectionName,
                SectionNameAr = emp.SectionNameAr,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                PositionName = emp.PositionName,
                PositionNameAr = emp.PositionNameAr,
                EmployeeCode = emp.EmployeeCode.ToString(),

                // من سيعتمد الطلب
                SignatoryName = createdByEmployee.English_Name,
                SignatoryNameAr = createdByEmployee.Arabic_Name,

                // لغة المستلم
                ReceiverUserNameAr = receiverUserAr,
                ReceiverUserNameEn = receiverUserEn,

                // link
                SignatureLink = sLink
            };

#region render model

            // Renders the body from the consolidated purchases model.
            bodyAndSubject.Body = bodyAndSubject.Body.RazorParse(requestFields);
            
            // Appends the creator's Arabic or English name when SubjectAppendCode selects one;
            // other codes add only a space.
            if (bodyAndSubject.SubjectAppendCode != null)
            {
                string  appendToSubject         = string.Empty;

                switch ((SubjectAppendItems)bodyAndSubject.SubjectAppendCode)
                {
                    case SubjectAppendItems.CreatorNameArabic:
                        appendToSubject = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.CreatorNameEnglish:
                        appendToSubject = emp.English_Name;
                        break;
                }

                bodyAndSubject.Subject = bodyAndSubject.Subject + " " + appendToSubject;
            }

#endregion

            return bodyAndSubject;
        }
        /// <summary>
        /// returning email body and email subject as strings
        /// صمم البريد الاكتروني للرسائل الاعلامية عند استعلام الموظف عن طلبه
        /// </summary>
        /// <returns></returns>
        private EmailTemplateDto GetEmailTemplateForEmployeeDelegationRequest(   WfMasterRequestDto  masterRequest,
                                                                        byte                emptype,
                                                                        EmployeeDto         signatoryEmployee,
                                                                        List<EmployeeDto>   lstMailAddresses,
                                                                        int?                afterTrackEmailTemplateCode = null)
        {
            // Reads the record straight from the master request repository. Unlike the other
            // builders, there is no MainType check and no detail is copied from a parent request.
            masterRequest = this._mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.MasterRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            
            // The creator is resolved the same way as in the other builders, through their
            // employee type and CreatedBy.
            var                     creatorEmpType      = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);
            var                     createdByEmployee   = GetEmployeeByUserType(employeeTypeId: creatorEmpType, userType: (int)UserTypes.SpecificUser, userId: masterRequest.CreatedBy);

            if(signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            // The creator's details are still needed here for the template level and the subject
            // suffix, even though the model below carries no applicant fields.
            var                     emp                 = _unitOfWork.EmployeeRepo.GetEmployeeInfo(createdByEmployee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes      empTemplateCode;

            // Only two roles are mapped: 2 gives ManagerOfEmployeeDelegationRequest and 3 gives
            // DeputyGeneralMangerOfEmployeeDelegationRequest. Any other value, including 4, gets
            // EmployeeDelegationRequestStatusForEmployee.
            switch(emptype)
            {
                case 2:        // مدير الموارد البشرية
                    empTemplateCode = EmailTemplateCodes.ManagerOfEmployeeDelegationRequest;
                    break;
                case 3:      //  نائب المدير العام
                    empTemplateCode = EmailTemplateCodes.DeputyGeneralMangerOfEmployeeDelegationRequest;
                    break;
                default:                                                                            // الموظف المعني
                    empTemplateCode = EmailTemplateCodes.EmployeeDelegationRequestStatusForEmployee;
                    break;
            }
#region Get email template

            EmailTemplate           emailTemplate       = null;

            // A supplied afterTrackEmailTemplateCode replaces the role and level lookup.
            if (afterTrackEmailTemplateCode != null)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate(  templateTypeCode:       (int)empTemplateCode,
                                                                            levelCode:              emp.LevelCode.GetValueOrDefault(),
                                                                            generalTypeCode:        null);

                
            var                     bodyAndSubject      = this._mapper.Map<EmailTemplateDto>(emailTemplate);

#endregion


            GetReceiverUser(lstMailAddresses, out string receiverUserAr, out string receiverUserEn);

            var                     sLink               = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());



            // Uses the base RequestFields model with only date, signatory, receiver and link. The
            // creator's name reaches the email only through the subject suffix. Signatory names
            // come from signatoryEmployee, which falls back to the creator.
            var requestFields = new Models.Workflow.BasicData.Dto.RequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                
                // من سيعتمد الطلب
                SignatoryName       = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr     = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                // لغة المستلم
                ReceiverUserNameAr  = receiverUserAr,
                ReceiverUserNameEn  = receiverUserEn,

                // link
                SignatureLink       = sLink
            };
            
          
#region render model

            // Renders the delegation body; templates for this request can reference only the
            // fields set on the base model above.
            bodyAndSubject.Body = bodyAndSubject.Body.RazorParse(requestFields);
            
            // A set SubjectAppendCode adds the creator's name in the chosen language after a
            // space; an unmatched code adds only the space.
            if (bodyAndSubject.SubjectAppendCode != null)
            {
                string  appendToSubject         = string.Empty;

                switch ((SubjectAppendItems)bodyAndSubject.SubjectAppendCode)
                {
                    case SubjectAppendItems.CreatorNameArabic:
                        appendToSubject = emp.Arabic_Name;
                        break;
                    case SubjectAppendItems.CreatorNameEnglish:
                        appendToSubject = emp.English_Name;
                        break;
                }

                bodyAndSubject.Subject = bodyAndSubject.Subject + " " + appendToSubject;
            }

#endregion

            return bodyAndSubject;
        }
    }
}
