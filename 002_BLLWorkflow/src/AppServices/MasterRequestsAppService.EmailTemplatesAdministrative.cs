/*
 * Produces the rendered email template for four administrative request kinds: introduction letter,
 * general request, business-card printing and maintenance. Each builder first reloads the request
 * by its MasterRequestCode from that kind's repository. When MainType is above zero, it takes the
 * kind-specific detail from the parent request. It then resolves the signatory, falling back to
 * the request creator, and loads the requester's employee details. It picks a template either from
 * an explicit after-track code or from the recipient type and employee level. A fields object
 * filled from these sources is merged into the body through RazorParse, and the employee name may
 * be appended to the subject.
 */
using AutoMapper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using SharedKernel.Global;
using DALTATO.ArchitectureBase;
using DALTATO.ExtensionMethods;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using DAL.Workflow.UnitOfWorks;
using WorkflowEntities = DAL.Workflow.Entities;
using DALTATO.Firebase;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        #region Helper Methods



        /// <summary>
        /// Derives the greeting name from the recipient list. More than one recipient gives a fixed
        /// group label in both languages, exactly one gives that employee's Arabic and English
        /// names, and a null or empty list gives empty strings. For example, a list of three
        /// employees yields the group label and no individual name.
        /// </summary>
        private static void GetReceiverUser(List<EmployeeDto> lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn)
        {
            if (lstMailAddresses != null && lstMailAddresses.Count > 1)
            {
                // Group label used when the mail goes to several people at once; templates read it
                // through the ReceiverUserName fields.
                receiverUserNameAr = "جميعاً";
                receiverUserNameEn = "All";
            }
            else if (lstMailAddresses != null && lstMailAddresses.Count == 1)
            {
                // With a single recipient, the greeting addresses that employee by name in each
                // language.
                receiverUserNameAr = lstMailAddresses[0].Arabic_Name;
                receiverUserNameEn = lstMailAddresses[0].English_Name;
            }
            else
            {
                // Null and zero-count lists both land here, so callers may pass either without
                // checking first.
                receiverUserNameAr = string.Empty;
                receiverUserNameEn = string.Empty;
            }
        }



        #region IntroductionLetterRequest

        /// <summary>
        /// Builds the email for an introduction letter request. emptype selects the
        /// recipient-specific template, and a null signatoryEmployee means the creator signs.
        /// lstMailAddresses only feeds the greeting name. A non-null afterTrackEmailTemplateCode
        /// overrides the template choice entirely. The returned DTO has its Body already rendered
        /// and its Subject possibly extended.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForIntroductionletterRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The incoming DTO is used only for its MasterRequestCode, and a null code becomes 0.
            // The DTO is replaced by a fresh load, so the navigations read below (letter type,
            // authority, request type) come from the repository result.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.IntroductionletterRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // A MainType above zero marks a request tied to a parent. The letter details are then
            // taken from the parent's IntroductionletterRequest instead of this record's own.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.IntroductionletterRequest = masterRequest.ParentRequestNavigation.IntroductionletterRequest;
                // After the detail is copied across, the parent link is cleared, so the DTO
                // carries the copied detail but not the parent graph.
                masterRequest.ParentRequestNavigation = null;
            }

            // The creator's employee is looked up even when a signatory was passed in: first its
            // code, then the employee built from that code. It is used only as the fallback just
            // below.
            var signatoryEmployeeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            var createdByEmployee = GetEmployeeByUserType(signatoryEmployeeCode, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            // Employee details are read in the current application language. Their LevelCode also
            // drives the template lookup further down.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes emailTemplateCode;
            // Maps the recipient type to a template code. Manager, EmployeeAffairs and
            // SectionManager each get their own template, and any other value falls to the generic
            // after-creation template.
            switch (emptype)
            {
                case (byte)RequestUserType.Manager:
                    emailTemplateCode = EmailTemplateCodes.IntroductionletterRequestAfterCreationForManager;
                    break;
                case (byte)RequestUserType.EmployeeAffairs:
                    emailTemplateCode = EmailTemplateCodes.IntroductionletterRequestAfterCreationForEmpAffairs;
                    break;
                case (byte)RequestUserType.SectionManager:
                    emailTemplateCode = EmailTemplateCodes.IntroductionletterRequestAfterCreationForSectionManager;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.IntroductionletterRequestAfterCreation;
                    break;
            }

            WorkflowEntities.EmailTemplate emailTemplate = null;
            // An explicit after-track template code wins. The template is fetched by that code
            // alone, so neither emptype nor the employee level affects the result on this branch.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            else
            {
                // Otherwise the template is chosen by the recipient-based code and the employee's
                // level; a missing LevelCode becomes 0. No general type code is passed for this
                // request kind.
                emailTemplate = _unitOfWork.WfCommenRepo
                    .GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), generalTypeCode: default(byte?));
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);

            // The greeting names depend only on how many addresses the list holds.
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            // The signature link is built from the request type and code of the reloaded request,
            // not of the argument.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // Letter type and authority names are read in both languages from the letter detail's
            // navigations, which is why the reload must bring them in.
            var fields = new IntroductionLetterRequestFields()
            {
                LetterTypeName = masterRequest.IntroductionletterRequest.letterTypeCodeNavigation.Name,
                LetterTypeNameAr = masterRequest.IntroductionletterRequest.letterTypeCodeNavigation.Arabic_Name,
                LetterAuthorityName = masterRequest.IntroductionletterRequest.AuthorityCodeNavigation.Name,
                LetterAuthorityNameAr = masterRequest.IntroductionletterRequest.AuthorityCodeNavigation.Arabic_Name
            };

            // The date is written as year-month-day. A null RequestDate falls back to
            // DateTime.MinValue and renders as 0001-01-01.
            fields.RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.RequestContent = masterRequest.Notes;

            fields.EmployeeName = employeeInfo.English_Name;
            fields.EmployeeNameAr = employeeInfo.Arabic_Name;
            fields.DepartmentName = employeeInfo.DepartmentName;
            fields.DepartmentNameAr = employeeInfo.DepartmentNameAr;
            fields.SectionName = employeeInfo.SectionName;
            fields.SectionNameAr = employeeInfo.SectionNameAr;
            fields.PositionName = employeeInfo.PositionName;
            fields.PositionNameAr = employeeInfo.PositionNameAr;


            // If the creator lookup also gave null, the signatory is still null here, so both
            // names fall back to empty strings.
            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUserNameEn;
            fields.ReceiverUserNameAr = receiverUserNameAr;
            fields.SignatureLink = signatureLink;

            // RazorParse reads the fields at this point, so anything assigned to fields after this
            // call would not reach the body.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);

            // When the template asks for it, a space and the employee's name are appended to the
            // subject. EmployeeName appends the Arabic name and EmployeeNameEng the English one.
            // Any other code appends an empty string, so the subject gains only a trailing space.
            // For example, subject S with EmployeeNameEng becomes S, a space, then the English
            // name.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var append = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        append = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEng:
                        append = employeeInfo.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + append;
            }

            // Nothing is sent here; the caller receives the finished subject and body.
            return emailTemplateDto;
        }

        #endregion

        #region GeneralRequest

        /// <summary>
        /// Builds the email for a general request. It follows the same steps as the
        /// introduction-letter builder but loads from GeneralRequestRepo and fills
        /// GeneralRequestFields.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForGeneralRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // Only MasterRequestCode is taken from the argument. The request is reloaded so that
            // the general-request navigation and its type are present.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.GeneralRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // For a request with a parent (MainType above zero), the general-request detail is
            // copied from the parent and the parent link is then cleared.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.GeneralsRequestNavigations = masterRequest.ParentRequestNavigation.GeneralsRequestNavigations;
                masterRequest.ParentRequestNavigation = null;
            }

            // Same creator lookup as the other builders; its result only replaces a null
            // signatoryEmployee.
            var signatoryEmployeeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            var createdByEmployee = GetEmployeeByUserType(signatoryEmployeeCode, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes emailTemplateCode;
            // The recipient type picks one of the general-request templates, and unmatched values
            // use GeneralRequestAfterCreation.
            switch (emptype)
            {
                case (byte)RequestUserType.Manager:
                    emailTemplateCode = EmailTemplateCodes.GeneralRequestAfterCreationForManager;
                    break;
                case (byte)RequestUserType.EmployeeAffairs:
                    emailTemplateCode = EmailTemplateCodes.GeneralRequestAfterCreationForEmpAffairs;
                    break;
                case (byte)RequestUserType.SectionManager:
                    emailTemplateCode = EmailTemplateCodes.GeneralRequestAfterCreationForSectionManager;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.GeneralRequestAfterCreation;
                    break;
            }

            WorkflowEntities.EmailTemplate emailTemplate = null;
            // An after-track code bypasses the selection by recipient and level.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo
                    .GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), generalTypeCode: default(byte?));
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);

            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            // Only the general request type name, in both languages, is specific to this request
            // kind.
            var fields = new GeneralRequestFields()
            {
                GeneralRequestTypeName = masterRequest.GeneralsRequestNavigations.GeneralRequestTypeCodeNavigation.Name,
                GeneralRequestTypeNameAr = masterRequest.GeneralsRequestNavigations.GeneralRequestTypeCodeNavigation.Arabic_Name
            };



            // This builder sets EmployeeCode, which the introduction-letter builder does not, and
            // sets no RequestDate or RequestContent.
            fields.EmployeeName = employeeInfo.English_Name;
            fields.EmployeeNameAr = employeeInfo.Arabic_Name;
            fields.DepartmentName = employeeInfo.DepartmentName;
            fields.DepartmentNameAr = employeeInfo.DepartmentNameAr;
            fields.SectionName = employeeInfo.SectionName;
            fields.SectionNameAr = employeeInfo.SectionNameAr;
            fields.PositionName = employeeInfo.PositionName;
            fields.PositionNameAr = employeeInfo.PositionNameAr;
            fields.EmployeeCode = employeeInfo.EmployeeCode.ToString();

            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUserNameEn;
            fields.ReceiverUserNameAr = receiverUserNameAr;
            fields.SignatureLink = signatureLink;

            // The body is rendered with the filled fields, then the same optional subject suffix
            // rule applies.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);

            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var append = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        append = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEng:
                        append = employeeInfo.English_Name;
                        break;
                }
                // The subject gets a space plus the chosen name, or only the space when the code
                // matches neither name option.
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + append;
            }

            return emailTemplateDto;
        }

        #endregion

        #region PrintBusinessCardRequest

        /// <summary>
        /// Builds the email for a business-card printing request. It adds the card quantity and
        /// card language to the common employee, signatory and greeting fields.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForPrintBusinessCardRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The request is reloaded by code so that the business-card detail and request type
            // navigation are available.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.PrintBusinessCardRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // Requests with a parent take their business-card detail from the parent, after which
            // the parent link is cleared.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.PrintBusinessCardRequest = masterRequest.ParentRequestNavigation.PrintBusinessCardRequest;
                masterRequest.ParentRequestNavigation = null;
            }

            // The creator is resolved as the fallback signatory, exactly as in the other builders.
            var signatoryEmployeeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            var createdByEmployee = GetEmployeeByUserType(signatoryEmployeeCode, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);

            // The signature link is computed earlier here than elsewhere. It only reads the
            // reloaded request, so it does not depend on the template choice.
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            EmailTemplateCodes emailTemplateCode;
            // Recipient types map to the business-card templates; any other value uses
            // PrintBusinessCardRequestAfterCreation.
            switch (emptype)
            {
                case (byte)RequestUserType.Manager:
                    emailTemplateCode = EmailTemplateCodes.PrintBusinessCardRequestAfterCreationForManager;
                    break;
                case (byte)RequestUserType.EmployeeAffairs:
                    emailTemplateCode = EmailTemplateCodes.PrintBusinessCardRequestAfterCreationForEmpAffairs;
                    break;
                case (byte)RequestUserType.SectionManager:
                    emailTemplateCode = EmailTemplateCodes.PrintBusinessCardRequestAfterCreationForSectionManager;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.PrintBusinessCardRequestAfterCreation;
                    break;
            }

            WorkflowEntities.EmailTemplate emailTemplate = null;
            // A supplied after-track code fetches that template directly and ignores emptype and
            // level.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo
                   .GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), generalTypeCode: default(byte?));
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);

            // These initial values are always overwritten by the out parameters, so the greeting
            // names come entirely from GetReceiverUser.
            var receiverUserNameAr = string.Empty;
            var receiverUserNameEn = string.Empty;
            GetReceiverUser(lstMailAddresses, out receiverUserNameAr, out receiverUserNameEn);

            // The request's CardLanguageCode is matched against the card-language lookup list. The
            // first entry with that LookupCode supplies the display names in both languages.
            var cardLanguage = BLL.Workflow.Helper.LookupResources.GetCardLanguage().FirstOrDefault(x => x.LookupCode == masterRequest.PrintBusinessCardRequest.CardLanguageCode);


            // Quantity goes to the template as text, so a quantity of 200 renders as "200". The
            // language names come from the lookup entry found above.
            var fields = new PrintBusinessCardRequestFields()
            {
                Quantity = masterRequest.PrintBusinessCardRequest.Quantity.ToString(),
                CardLanguageAr = cardLanguage.LookupNameAr,
                CardLanguageEn = cardLanguage.LookupName
            };

            // The same date format as the introduction letter applies, so a missing date shows as
            // 0001-01-01.
            fields.RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.RequestContent = masterRequest.Notes;

            fields.EmployeeName = employeeInfo.English_Name;
            fields.EmployeeNameAr = employeeInfo.Arabic_Name;
            fields.DepartmentName = employeeInfo.DepartmentName;
            fields.DepartmentNameAr = employeeInfo.DepartmentNameAr;
            fields.SectionName = employeeInfo.SectionName;
            fields.SectionNameAr = employeeInfo.SectionNameAr;
            fields.PositionName = employeeInfo.PositionName;
            fields.PositionNameAr = employeeInfo.PositionNameAr;
            fields.EmployeeCode = employeeInfo.EmployeeCode.ToString();

            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            fields.ReceiverUserNameEn = receiverUserNameEn;
            fields.ReceiverUserNameAr = receiverUserNameAr;
            fields.SignatureLink = signatureLink;

            // Rendering happens only after every field, including the signature link, has been
            // assigned.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);

            // The optional subject suffix works the same way: a space plus the Arabic or English
            // employee name, or just a space.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var append = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        append = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEng:
                        append = employeeInfo.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + append;
            }

            return emailTemplateDto;

        }

        #endregion

        #region MaintenanceRequest

        /// <summary>
        /// Builds the email for a maintenance request. The specific content is the maintenance type
        /// name in both languages, added to the common employee, signatory and greeting fields.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForMaintenanceRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The maintenance request is reloaded by code so that its maintenance detail and type
            // navigation are populated.
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.MaintenancesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // For a child request, the maintenance detail comes from the parent and the parent
            // link is dropped afterwards.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.MaintenancesRequestNavigations = masterRequest.ParentRequestNavigation.MaintenancesRequestNavigations;
                masterRequest.ParentRequestNavigation = null;
            }

            // The creator lookup supplies the signatory only when none was passed in.
            var signatoryEmployeeCode = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            var createdByEmployee = GetEmployeeByUserType(signatoryEmployeeCode, (byte)UserType.RequestOwner, masterRequest.CreatedBy);
            if (signatoryEmployee == null)
            {
                signatoryEmployee = createdByEmployee;
            }

            // As with the other three request kinds, the employee details here are looked up from
            // the request's EmployeeCode, so the name, department, position and level in this
            // email follow the requester.
            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);

            EmailTemplateCodes emailTemplateCode;
            // Recipient types choose among the maintenance templates, with
            // MaintenanceRequestAfterCreation as the default.
            switch (emptype)
            {
                case (byte)RequestUserType.Manager:
                    emailTemplateCode = EmailTemplateCodes.MaintenanceRequestAfterCreationForManager;
                    break;
                case (byte)RequestUserType.EmployeeAffairs:
                    emailTemplateCode = EmailTemplateCodes.MaintenanceRequestAfterCreationForEmpAffairs;
                    break;
                case (byte)RequestUserType.SectionManager:
                    emailTemplateCode = EmailTemplateCodes.MaintenanceRequestAfterCreationForSectionManager;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.MaintenanceRequestAfterCreation;
                    break;
            }


            WorkflowEntities.EmailTemplate emailTemplate = null;
            // An explicit after-track template code takes precedence over the recipient and level
            // based lookup.
            if (afterTrackEmailTemplateCode != null)
            {
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.GetValueOrDefault());
            }
            else
            {
                emailTemplate = _unitOfWork.WfCommenRepo
                    .GetEmailTemplate((int)emailTemplateCode, employeeInfo.LevelCode.GetValueOrDefault(), generalTypeCode: default(byte?));
            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailTemplate);

            // Maintenance type names are read from the maintenance detail's type navigation in
            // Arabic and English.
            var fields = new MaintenanceRequestFields()
            {
                MaintenanceTypeNameAr = masterRequest.MaintenancesRequestNavigations.WFMaintenanceTypeCodeNavigation.Arabic_Name,
                MaintenanceTypeNameEn = masterRequest.MaintenancesRequestNavigations.WFMaintenanceTypeCodeNavigation.Name
            };

            fields.RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            fields.RequestContent = masterRequest.Notes;

            fields.EmployeeName = employeeInfo.English_Name;
            fields.EmployeeNameAr = employeeInfo.Arabic_Name;
            fields.DepartmentName = employeeInfo.DepartmentName;
            fields.DepartmentNameAr = employeeInfo.DepartmentNameAr;
            fields.SectionName = employeeInfo.SectionName;
            fields.SectionNameAr = employeeInfo.SectionNameAr;
            fields.PositionName = employeeInfo.PositionName;
            fields.PositionNameAr = employeeInfo.PositionNameAr;
            fields.EmployeeCode = employeeInfo.EmployeeCode.ToString();

            fields.SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name;
            fields.SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name;
            // The greeting names and signature link are computed later here than in the other
            // builders. They only read the inputs and the reloaded request, so this placement
            // gives the same result as long as it stays before RazorParse.
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            fields.ReceiverUserNameEn = receiverUserNameEn;
            fields.ReceiverUserNameAr = receiverUserNameAr;
            fields.SignatureLink = signatureLink;

            // The body is rendered once all fields, including the receiver names and signature
            // link, are set.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(fields);

            // As in every builder, the template's SubjectAppendCode decides whether the Arabic
            // name, the English name or nothing follows the added space.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var append = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode.Value)
                {
                    case SubjectAppendItems.EmployeeName:
                        append = employeeInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EmployeeNameEng:
                        append = employeeInfo.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + append;
            }

            return emailTemplateDto;

        }

        #endregion
        #endregion
    }
}
