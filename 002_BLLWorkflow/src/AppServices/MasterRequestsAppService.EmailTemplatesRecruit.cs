/*
 * Builds the localized notification email (subject and rendered body) for six kinds of workflow
 * request: new job, assignment, contract renewal, target, job offer and employee housing. Each
 * method follows the same path. It reloads the request by its code from that request type's
 * repository and maps it to a DTO. It lifts the type-specific details from the parent request when
 * needed. It resolves the creating employee and picks a template code from the recipient's role.
 * It then fills a per-type field object, renders the body with RazorParse and optionally appends a
 * name to the subject. The methods share only the partial class's _unitOfWork and _mapper and do
 * not depend on one another, so they can be called in any order.
 */
using System.Collections.Generic;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.RecruitRequests.Dto;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// Returns the new-job-request email for the recipient role in emptype; lstMailAddresses
        /// supplies the receiver names and afterTrackEmailTemplateCode, when set, forces a specific
        /// template.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForNewJobRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The incoming DTO is used only for its MasterRequestCode and is then replaced by a
            // freshly loaded copy; a null code becomes 0 through GetValueOrDefault before the
            // lookup.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.NewJobRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // When MainType is above 0, the type-specific details are read from the parent
            // request. They are moved onto this DTO and the parent reference is cleared, so the
            // object carries a single copy of the details.
            if(masterRequest !=null && masterRequest.MainType > 0)
            {
                masterRequest.NewJobRequestNavigations = masterRequest.ParentRequestNavigation.NewJobRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            // Resolves the request creator's employee type within the HR staff group, then uses it
            // to fetch the creator's employee record.
            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            // A signatory passed in by the caller wins; otherwise the creator becomes the
            // signatory shown in the email.
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;
            
        }

            // Details of the creator, not the signatory, in the current UI language. Its LevelCode
            // selects the template variant and its names feed the subject suffix below.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes emailTemplateCode;
            // Maps the recipient role to a template: 2 gives Review, 3 Approve, 4 Accept, and
            // every other value, including 1 and 0, gives Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.RecruitJobRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.RecruitJobRequestApprove;
                    break;
                case 4:// CEO
                    emailTemplateCode = EmailTemplateCodes.RecruitJobRequestAccept;
                    break;
                default://(1)Requester
                    emailTemplateCode = EmailTemplateCodes.RecruitJobRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // An explicit after-track template code bypasses the role-based choice entirely; the
            // code picked by the switch is then not used.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                // Looks the template up by code and employee level; a missing LevelCode is passed
                // as 0.
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            // Derives the receiver's Arabic and English names from the mail address list through
            // out parameters.
            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            // Link built from the request type and request code, placed in the body so the reader
            // can open the request to sign it.
            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Values exposed to the Razor body. A null RequestDate becomes DateTime.MinValue, so
            // it renders as "0001-01-01". If the signatory is still null, both signatory names
            // render as empty strings.
            NewJobRequestFields data = new NewJobRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                SignatureLink = JobRequestSignatureLink

            };

            // Rendering must follow the mapping above because it overwrites the DTO's Body in
            // place with the filled-in text.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // When the template asks for a subject suffix, a Section code appends the creator's
            // Arabic name and a Department code the English name. Any other code leaves the name
            // empty, so a subject "X" becomes "X " with only a trailing space.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            // The caller receives a mapped copy whose subject and body are already final; the
            // stored template entity is not modified here.
            return emailTemplateDto;


        }

        /// <summary>
        /// Same flow as the new-job version, but for assignment requests; it uses the Admin
        /// assignment template codes and a richer field set.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForAssignmentRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Loads the assignment request by code (0 when the code is null) and maps it,
            // replacing the caller's DTO.
            var entity = _unitOfWork.AssignmentRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(entity); 
            
            // Hoisting AssignmentRequestNavigations from the parent is what lets the field block
            // below read contract, currency, section and type details for child requests.
            if(masterRequest !=null && masterRequest.MainType > 0)
            {
                masterRequest.AssignmentRequestNavigations = masterRequest.ParentRequestNavigation.AssignmentRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;
            
        }

            // Creator's details in the current language; used for the template level and the
            // subject suffix.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);


            EmailTemplateCodes emailTemplateCode;
            // Role 2 gives Review, 3 Approve, 4 Accept, and anything else gives Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.AdminAssignmentRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.AdminAssignmentRequestApprove;
                    break;
                case 4:// CEO
                    emailTemplateCode = EmailTemplateCodes.AdminAssignmentRequestAccept;
                    break;
                default://(1)Requester
                    emailTemplateCode = EmailTemplateCodes.AdminAssignmentRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // An after-track template code, when supplied, overrides the role-based code.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            // Receiver names come from the mail address list, as in the other builders.
            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Besides the common values, exposes assignment details. Both contract dates are
            // formatted as yyyy-MM-dd, and the amount uses default ToString formatting. The cost
            // center is read from the master request itself, while the other names come from the
            // assignment details.
            AssignmentRequestFields data = new AssignmentRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                GeneralTypeName=masterRequest.AssignmentRequestNavigations.GeneralTypeCodeNavigation.Name,
    GeneralTypeNameAr=masterRequest.AssignmentRequestNavigations.GeneralTypeCodeNavigation.Arabic_Name,
    ContractStartDate=masterRequest.AssignmentRequestNavigations.ContractStartDate.ToString("yyyy-MM-dd"),
    ContractEndDate=masterRequest.AssignmentRequestNavigations.ContractEndDate.ToString("yyyy-MM-dd"),
    SubContractName=masterRequest.AssignmentRequestNavigations.ContractNavigation.Name,
    SubContractNameAr=masterRequest.AssignmentRequestNavigations.ContractNavigation.ArabicName,
    CurrencyName=masterRequest.AssignmentRequestNavigations.CurrencyNavigation.Name,
    CurrencyNameAr=masterRequest.AssignmentRequestNavigations.CurrencyNavigation.ArabicName,
    CostCenterNameAr= masterRequest.CostCenterNavigation.Arabic_Name,
    CostCenterName= masterRequest.CostCenterNavigation.Name,
    Amount=masterRequest.AssignmentRequestNavigations.Amount.ToString(),
    UnitName=masterRequest.AssignmentRequestNavigations.SectionCodeNavigation.Name,
    UnitNameAr=masterRequest.AssignmentRequestNavigations.SectionCodeNavigation.ArabicName,
    SignatureLink = JobRequestSignatureLink

            };

            // Replaces the template body with the rendered text using the assignment fields.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // Same suffix rule: Section appends the Arabic name, Department the English name, and
            // other codes a bare space.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            return emailTemplateDto;


        }
        /// <summary>
        /// Builds the contract-renewal email; the flow matches the others, and the only
        /// type-specific value is the contract name.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForRenewContractRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads the renewal request by code and maps it, discarding the incoming DTO's other
            // contents.
            var entity = _unitOfWork.RenewContractRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(entity); 
            
            // Child requests carry their renewal details on the parent; copying them here makes
            // ContractNavigation reachable below.
            if(masterRequest !=null && masterRequest.MainType > 0)
            {
                masterRequest.RenewContractRequestNavigations = masterRequest.ParentRequestNavigation.RenewContractRequestNavigations;
                masterRequest.ParentRequestNavigation = null;
        }


            // Creator resolution within the HR staff group, identical to the other builders.
            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;
            
        }

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);


            EmailTemplateCodes emailTemplateCode;
            // Role 2 gives Review, 3 Approve, 4 Accept, and any other value gives Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.AdminRenewContractRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.AdminRenewContractRequestApprove;
                    break;
                case 4:// CEO
                    emailTemplateCode = EmailTemplateCodes.AdminRenewContractRequestAccept;
                    break;
                default://(1)Requester
                    emailTemplateCode = EmailTemplateCodes.AdminRenewContractRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // The forced after-track template takes precedence over the level-based lookup.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);


            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Adds the renewal's contract name in English and Arabic to the common fields.
            RenewContractRequestFields data = new RenewContractRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                ContractName = masterRequest.RenewContractRequestNavigations.ContractNavigation.Name,
                ContractNameAr = masterRequest.RenewContractRequestNavigations.ContractNavigation.ArabicName,

                SignatureLink = JobRequestSignatureLink

            };

            // Body rendering with the renewal fields overwrites the template text.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // Subject suffix chosen by SubjectAppendCode, following the same Section/Department
            // rule.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            return emailTemplateDto;


        }
        /// <summary>
        /// Builds the target-request email. It has its own role mapping, which includes a DGA
        /// stage.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForTargetRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads and maps the target request by code, replacing the caller's DTO.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.TargetRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // For child requests, moves the target details from the parent onto this DTO.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.TargetRequestNavigations = masterRequest.ParentRequestNavigation.TargetRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;

            }
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes emailTemplateCode;
            // This mapping has no case 4. Role 5 selects the manager/DGA accept template, so a
            // value of 4 falls through to Create. For example, emptype 3 gives Approve and emptype
            // 4 gives Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.AdminTargetRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.AdminTargetRequestApprove;
                    break;
                case 5:// DGA
                    emailTemplateCode = EmailTemplateCodes.AdminTargetRequestManagerDGAAccept;
                    break;
                default://(1)Requester
                    emailTemplateCode = EmailTemplateCodes.AdminTargetRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // An after-track code skips the role switch result, as in the other builders.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Target emails use only the common fields: date, signatory, receiver and link.
            TargetRequestFields data = new TargetRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                SignatureLink = JobRequestSignatureLink

            };

            // Renders the target body in place.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // Appends the creator's Arabic or English name according to the template's append
            // code.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            return emailTemplateDto;
        }
        /// <summary>
        /// Builds the job-offer email; only three templates are reachable through the role switch.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateFoJobOfferRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads and maps the job-offer request by code.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.JobOfferRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // Unlike the other builders, the hoisted member is the singular JobOfferRequest rather
            // than a Navigations collection.
            if(masterRequest !=null && masterRequest.MainType > 0)
            {
                masterRequest.JobOfferRequest = masterRequest.ParentRequestNavigation.JobOfferRequest;
                masterRequest.ParentRequestNavigation = null;

            }

            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;
            
        }

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);



            EmailTemplateCodes emailTemplateCode;

            // Only 2 (Review) and 3 (Approve) have their own templates; 1, 4 and every other value
            // map to Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.AdminJobOfferRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.AdminJobOfferRequestApprove;
                    break;
                default://(1)Requester, 4 CEO
                    emailTemplateCode = EmailTemplateCodes.AdminJobOfferRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // A supplied after-track code replaces the role-based template.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Job-offer emails carry only the common fields.
            JobOfferRequestFields data = new JobOfferRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                SignatureLink = JobRequestSignatureLink

            };

            // Renders the job-offer body.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // Subject suffix uses the same append rule as the other request types.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            return emailTemplateDto;


        }
        /// <summary>
        /// Builds the employee-housing email; it adds the housing date to the common fields.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForHousingEmployeeRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Reloads the housing request by code and maps it over the incoming DTO.
            var entity = _unitOfWork.HousingEmployeeRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault());
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(entity);
            
            // Moves housing details from the parent for child requests, so HousingDate can be read
            // below.
            if(masterRequest !=null && masterRequest.MainType > 0)
            {
                masterRequest.HousingEmployeeRequestNavigations = masterRequest.ParentRequestNavigation.HousingEmployeeRequestNavigations;
                masterRequest.ParentRequestNavigation = null;

            }

            int? emType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserGroups.HRStaff, masterRequest.CreatedBy, "");
            var employee = GetEmployeeByUserType(emType, (int)UserGroups.HRStaff, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = employee;
            
        }


            // Creator's details in the current language, used for the template level and the
            // subject suffix.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);


            EmailTemplateCodes emailTemplateCode;
            // Role 2 gives Review, 3 Approve, 4 Accept, and anything else gives Create.
            switch (emptype)
            {
                case 2:// Recruit staff
                    emailTemplateCode = EmailTemplateCodes.AdminHousingEmployeeRequestReview;
                    break;
                case 3:// Manager
                    emailTemplateCode = EmailTemplateCodes.AdminHousingEmployeeRequestApprove;
                    break;
                case 4:// CEO
                    emailTemplateCode = EmailTemplateCodes.AdminHousingEmployeeRequestAccept;
                    break;
                default://(1)Requester
                    emailTemplateCode = EmailTemplateCodes.AdminHousingEmployeeRequestCreate;
                    break;
            }

            EmailTemplate emailTemplate = null;
            // An explicit after-track template wins over the role and level lookup.
            if (afterTrackEmailTemplateCode.HasValue)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.Value);
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), null);
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);


            GetReceiverUser(lstMailAddresses, out string userNameAr, out string userNameEn);

            string JobRequestSignatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Adds HousingDate, formatted as yyyy-MM-dd like the request date, to the common
            // fields.
            HousingEmployeeRequestFields data = new HousingEmployeeRequestFields
            {
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,

                ReceiverUserNameAr = userNameAr,
                ReceiverUserNameEn = userNameEn,
                SignatureLink = JobRequestSignatureLink,
                HousingDate=masterRequest.HousingEmployeeRequestNavigations.HousingDate.ToString("yyyy-MM-dd"),

            };

            // Renders the housing body in place.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(data);

            // Appends the creator's Arabic name for Section, the English name for Department, and
            // nothing but a space otherwise.
            if (emailTemplateDto.SubjectAppendCode.HasValue)
            {
                var appanedName = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.Section:
                        appanedName = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.Department:
                        appanedName = employeeInfo.English_Name;
                        break;
                }

                emailTemplateDto.Subject += " " + appanedName;
            }

            return emailTemplateDto;


        }
    }
}
