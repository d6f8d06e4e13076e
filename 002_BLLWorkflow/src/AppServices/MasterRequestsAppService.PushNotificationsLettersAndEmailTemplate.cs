/*
 * Builds the bilingual text for workflow request notifications: mobile push bodies for
 * introduction letter, change employee data and bonus requests, and email templates for many
 * request types. GetEmailTemplate routes on the request type code to one builder per type. Each
 * builder reloads the request by MasterRequestCode from that type's repository and loads the
 * owner's employee info. It maps the status to a template code, fetches the stored template and
 * fills a fields object from the request, the owner, the signatory and the receivers. RazorParse
 * then renders the body or bodies. The builders share the _mapper and _unitOfWork instances and
 * the current language from ApplicationContext.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using System.Collections.Generic;
using DAL.Workflow.Models;
using Models.Workflow;
using DAL.Workflow.Entities;
using BLL.Workflow.Helper;
using BLL.Workflow.AppServices;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.FinancialRequests.Dto;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        #region Private functions


        #region Get Firebase notification template
        /// <summary>
        /// Only MasterRequestCode is read from the incoming masterRequest, because the parameter is
        /// reassigned at once to a fresh DTO mapped from IntroductionletterRequestRepo.GetById. The
        /// result is the mapped mobile template, with Body and Arabic_Body rendered against the
        /// letter, owner, signatory and receiver fields.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForIntroductionletterRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotifDto)
        {
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.IntroductionletterRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // When MainType is above zero, the letter detail is taken from the parent request.
            // Every later read of IntroductionletterRequest (letter type, authority) therefore
            // shows the parent's data, and the parent link is dropped from this local DTO. With
            // MainType 0 or below, the request's own detail is kept.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.IntroductionletterRequest = masterRequest.ParentRequestNavigation.IntroductionletterRequest;
                masterRequest.ParentRequestNavigation = null;
            }
            // Owner details come from the request's EmployeeCode, and a null code is looked up as
            // 0. Names, department, section and position are read in the language set in
            // ApplicationContext.
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCode;
            // Status mapping: 2 gives Accept, 3 Refuse and 4 Return, and any other value, such as
            // 0, 1 or 5, falls to Sending. The same 2/3/4/default pattern is used by every builder
            // in this class.
            switch (firebaseNotifDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCode = NotificationTemplateCodes.IntroductionLetterRequestAccept;
                    break;
                case 3:
                    notificationTemplateCode = NotificationTemplateCodes.IntroductionLetterRequestRefuse;
                    break;
                case 4:
                    notificationTemplateCode = NotificationTemplateCodes.IntroductionletterRequestReturn;
                    break;
                default:
                    notificationTemplateCode = NotificationTemplateCodes.IntroductionLetterRequestSending;
                    break;
            }
            #region Get recepiton user 
            string receiverUserNameAr;
            string receiverUserNameEn;
            // The recipient names come from the mailing list, not from the request owner. The out
            // order is Arabic first, English second.
            GetReceiverUser(firebaseNotifDto.MailingList, out receiverUserNameAr, out receiverUserNameEn);

            #endregion

            // The template is chosen by both the notification code and the reloaded request's
            // RequestTypeCode, so the same status can render different text for different request
            // types.
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCode, masterRequest.RequestTypeCode);

            // Only Body and Arabic_Body of this mapped DTO are rewritten below. Any other mapped
            // values are returned as they were stored.
            MobileNotificationTemplateDto mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(template);
            #region get request signature Link
            // The signature link is built from the request type navigation and the request code.
            // It is passed into the fields object so templates can place it in the message.
            string signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion

            // The fields come from four sources: the letter detail (type and authority names), the
            // owner's employee info, the signatory in CurrentEmployeeDto (empty strings when it is
            // null) and the receiver names from the mailing list. A null RequestDate becomes
            // DateTime's default and is formatted as "0001-01-01".
            var requestDto = new IntroductionLetterRequestFields()
            {
                LetterTypeName = masterRequest.IntroductionletterRequest.letterTypeCodeNavigation.Name,
                LetterTypeNameAr = masterRequest.IntroductionletterRequest.letterTypeCodeNavigation.Arabic_Name,
                LetterAuthorityName = masterRequest.IntroductionletterRequest.AuthorityCodeNavigation.Name,
                LetterAuthorityNameAr = masterRequest.IntroductionletterRequest.AuthorityCodeNavigation.Arabic_Name,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                RequestContent = masterRequest.Notes,
                EmployeeName = employeeinfo.English_Name,
                EmployeeNameAr = employeeinfo.Arabic_Name,
                DepartmentName = employeeinfo.DepartmentName,
                DepartmentNameAr = employeeinfo.DepartmentNameAr,
                SectionName = employeeinfo.SectionName,
                SectionNameAr = employeeinfo.SectionNameAr,
                PositionName = employeeinfo.PositionName,
                PositionNameAr = employeeinfo.PositionNameAr,
                SignatoryName = firebaseNotifDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotifDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotifDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotifDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = receiverUserNameEn,
                ReceiverUserNameAr = receiverUserNameAr,
                SignatureLink = signatureLink

            };
            // Both language bodies are rendered with the same fields object, so each English and
            // Arabic property is available to either template.
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(requestDto);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(requestDto);
            return mobileNotificationTemplateDto;
        }

        /// <summary>
        /// This builder follows the introduction letter flow but loads the request through
        /// ChangeEmployeeDataRequestRepo. Its fields object carries only the notes and date from
        /// the request itself, with no letter type or authority.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForChangeEmployeeDataRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.ChangeEmployeeDataRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For MainType above zero, the change data detail is replaced by the parent's and the
            // parent link is cleared, as in the other builders.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.ChangeEmployeeDataRequest = masterRequest.ParentRequestNavigation.ChangeEmployeeDataRequest;
                masterRequest.ParentRequestNavigation = null;
            }
            // The owner lookup uses EmployeeCode, with null treated as 0, and the current
            // application language.
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCode;
            // TemplateStatus 2, 3 and 4 select Accept, Refuse and Return, and every other value
            // selects the Sending notification.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCode = NotificationTemplateCodes.ChanegEmployeeDataRequestAccept;
                    break;
                case 3:
                    notificationTemplateCode = NotificationTemplateCodes.ChanegEmployeeDataRequestRefuse;
                    break;
                case 4:
                    notificationTemplateCode = NotificationTemplateCodes.ChangeEmployeeDataRequestReturn;
                    break;
                default:
                    notificationTemplateCode = NotificationTemplateCodes.ChanegEmployeeDataRequestSending;
                    break;
            }
            #region Get recepiton user 
            string receiverUserNameAr;
            string receiverUserNameEn; GetReceiverUser(firebaseNotificationCommenDto.MailingList, out receiverUserNameAr, out receiverUserNameEn);

            #endregion
            // The template lookup key is the status-derived code together with the request's own
            // RequestTypeCode.
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCode, masterRequest.RequestTypeCode);
            MobileNotificationTemplateDto mobileNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(template);
            #region get request signature Link
            string signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion

            // RequestContent is the request's Notes. The signatory names fall back to empty
            // strings when the notification carries no current employee.
            var requestDto = new ChangeEmployeeDataRequestFields()
            {
                RequestContent = masterRequest.Notes,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                EmployeeName = employeeinfo.English_Name,

                EmployeeNameAr = employeeinfo.Arabic_Name,
                DepartmentName = employeeinfo.DepartmentName,
                DepartmentNameAr = employeeinfo.DepartmentNameAr,
                SectionName = employeeinfo.SectionName,
                SectionNameAr = employeeinfo.SectionNameAr,
                PositionName = employeeinfo.PositionName,
                PositionNameAr = employeeinfo.PositionNameAr,
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = receiverUserNameEn,
                ReceiverUserNameAr = receiverUserNameAr,
                SignatureLink = signatureLink

            };



            // Both bodies are rendered from the same fields, and the rendered DTO goes back to the
            // caller.
            mobileNotificationTemplateDto.Body = mobileNotificationTemplateDto.Body.RazorParse(requestDto);
            mobileNotificationTemplateDto.Arabic_Body = mobileNotificationTemplateDto.Arabic_Body.RazorParse(requestDto);
            return mobileNotificationTemplateDto;
        }


        #region Bonus request
        /// <summary>
        /// This builder reloads the request through BonusesRequestRepo. BonusesRequestNavigations
        /// supplies the bonus amount, year and month placed in the message.
        /// </summary>
        private MobileNotificationTemplateDto GetMobileNotificationForBonusRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.BonusesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // When MainType is above zero, the bonus detail is taken from the parent request, so
            // the amount, year and month below are the parent's values.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.BonusesRequestNavigations = masterRequest.ParentRequestNavigation.BonusesRequestNavigations;
                masterRequest.ParentRequestNavigation = null;
            }
            // The owner's info comes from EmployeeCode (null becomes 0) in the current language,
            // and it also supplies the EmployeeCode text used in the fields.
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            NotificationTemplateCodes notificationTemplateCode;
            // Status 2 maps to Accept, 3 to Refuse and 4 to Return, and any other status sends the
            // Sending template.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case 2:
                    notificationTemplateCode = NotificationTemplateCodes.BonusRequestAccept;
                    break;
                case 3:
                    notificationTemplateCode = NotificationTemplateCodes.BonusRequestRefuse;
                    break;
                case 4:
                    notificationTemplateCode = NotificationTemplateCodes.BonusRequestReturn;
                    break;
                default:
                    notificationTemplateCode = NotificationTemplateCodes.BonusRequestSending;
                    break;
            }
            #region Get recepiton user 
            string receiverUserNameAr;
            string receiverUserNameEn; GetReceiverUser(firebaseNotificationCommenDto.MailingList, out receiverUserNameAr, out receiverUserNameEn);

            #endregion
            // The template is selected by notification code and request type, as in the other
            // mobile builders.
            var template = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)notificationTemplateCode, masterRequest.RequestTypeCode);

            MobileNotificationTemplateDto firebaseNotificationTemplateDto = _mapper.Map<MobileNotificationTemplateDto>(template);

            #region get request signature Link
            string signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion
            // BonusDate is the request date in yyyy-MM-dd form, and EmployeeCode is turned into a
            // string. The signatory names are empty when CurrentEmployeeDto is null.
            var requestDto = new BonusRequestFields()
            {
                BonusDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                BonusAmount = masterRequest.BonusesRequestNavigations.BonusAmount,
                BonusYear = masterRequest.BonusesRequestNavigations.BonusYear,
                BonusMonth = masterRequest.BonusesRequestNavigations.BonusMonth,
                EmployeeCode = employeeinfo.EmployeeCode.ToString(),
                EmployeeName = employeeinfo.English_Name,
                EmployeeNameAr = employeeinfo.Arabic_Name,
                DepartmentName = employeeinfo.DepartmentName,
                DepartmentNameAr = employeeinfo.DepartmentNameAr,

                SectionName = employeeinfo.SectionName,
                SectionNameAr = employeeinfo.SectionNameAr,

                PositionName = employeeinfo.PositionName,
                PositionNameAr = employeeinfo.PositionNameAr,
                SignatureLink = signatureLink,
                SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name,
                SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name,
                ReceiverUserNameEn = receiverUserNameEn,
                ReceiverUserNameAr = receiverUserNameAr
            };

            // The English and Arabic bodies are rendered against the bonus fields, and the DTO is
            // returned.
            firebaseNotificationTemplateDto.Body = firebaseNotificationTemplateDto.Body.RazorParse(requestDto);
            firebaseNotificationTemplateDto.Arabic_Body = firebaseNotificationTemplateDto.Arabic_Body.RazorParse(requestDto);
            return firebaseNotificationTemplateDto;
        }
        #endregion

        #endregion
        #endregion

        #region Ext
        /// <summary>
        /// GetEmailTemplate is the public entry point for email text. It compares
        /// masterRequest.RequestTypeCode against each SysRequestTypes value cast to int and
        /// forwards every argument unchanged to that type's builder. An unmatched type code returns
        /// a new, empty EmailTemplateDto rather than throwing. A request type only gets a filled
        /// template once it has a case here.
        /// </summary>
        public EmailTemplateDto GetEmailTemplate(WfMasterRequestDto masterRequest, byte templateStatus, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            // The builders shown here read only MasterRequestCode from the passed request and
            // reload the rest, so the caller's DTO does not need its detail navigations loaded.
            switch (masterRequest.RequestTypeCode)
            {

                case (int)SysRequestTypes.Bonus:
                    {
                        return GetEmailTemplateForBounsRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.ChangeEmployeeData:
                    {
                        return GetEmailTemplateForChangeEmployeeDataRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.IntroductionLetter:
                    {
                        return GetEmailTemplateForIntroductionletterRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }

                case (int)SysRequestTypes.GeneralRequest:
                    {
                        return GetEmailTemplateForGeneralRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.PrintBusinessCardRequest:
                    {
                        return GetEmailTemplateForPrintBusinessCardRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.Maintenance:
                    {
                        return GetEmailTemplateForMaintenanceRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }

                case (int)SysRequestTypes.Vehicle:
                    {
                        return GetEmailTemplateForVehicleRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);

                    }
                case (int)SysRequestTypes.MedicalInquiry:
                    {
                        return GetEmailTemplateForMedicalInquiryRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.Residence:
                    {

                        return GetEmailTemplateForResidenceRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);

                    }
                case (int)SysRequestTypes.MedicalInsuranceRegister:
                    {

                        return GetEmailTemplateForMedicalInsuranceRegisterRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.MedicalInsuranceCancel:
                    {

                        return GetEmailTemplateForMedicalInsuranceCancelRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);

                    }

                case (int)SysRequestTypes.Transfer:
                    {
                        return GetEmailTemplateForTransferRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.FinancialPayment:
                    {
                        return GetEmailTemplateForFinancialPaymentRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }

                case (int)SysRequestTypes.FinancialPaymentHr:
                    {
                        return GetEmailTemplateForFinancialPaymentHrRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.BackToWork:
                    {
                        return GetEmailTemplateForBackToWorkRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.NewJob:
                    {
                        return GetEmailTemplateForNewJobRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.Target:
                    {
                        return GetEmailTemplateForTargetRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.JobOffer:
                    {
                        return GetEmailTemplateFoJobOfferRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.Assignment:
                    {
                        return GetEmailTemplateForAssignmentRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.RenewContract:
                    {
                        return GetEmailTemplateForRenewContractRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.HousingEmployee:
                    {
                        return GetEmailTemplateForHousingEmployeeRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.TimeSheet:
                    {
                        return GetEmailTemplateForTimeSheetRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);

                    }
                case (int)SysRequestTypes.Purchases:
                    {
                        return GetEmailTemplateForPurchasesRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.Scholarship:
                    {
                        return GetEmailTemplateForScholarshipRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.ConslidatedPurchases:
                    {
                        return GetEmailTemplateForConslidatedPurchasesRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.EmployeeDelegation:
                    {
                        return GetEmailTemplateForEmployeeDelegationRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                case (int)SysRequestTypes.SocialCare:
                    {
                        return GetEmailTemplateForSocialCareRequest(masterRequest, templateStatus, signatoryEmployee, lstMailAddresses, afterTrackEmailTemplateCode);
                    }
                default:
                    // Callers get a blank DTO for unlisted request types and must allow for absent
                    // body and subject values.
                    return new EmailTemplateDto();
            }
        }

        /// <summary>
        /// This builder produces the bonus email. It reloads the request, picks a template by
        /// status or by an explicit code, renders the body with the bonus fields and may append the
        /// owner's name to the subject.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForBounsRequest(WfMasterRequestDto masterRequest, byte templateStatus, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.BonusesRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // For child requests (MainType above zero), the bonus detail comes from the parent,
            // and the parent link is then cleared on the local DTO.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.BonusesRequestNavigations = masterRequest.ParentRequestNavigation.BonusesRequestNavigations;
                masterRequest.ParentRequestNavigation = null;
            }
            // The owner's info supplies the name fields and also LevelCode, which selects the
            // template variant below.
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplateCode;
            // templateStatus 2 selects Approve, 3 Reject and 4 Return, and any other value selects
            // the plain BonusRequest email.
            switch (templateStatus)
            {
                case 2:
                    emailTemplateCode = EmailTemplateCodes.BonusRequestApprove;
                    break;
                case 3:
                    emailTemplateCode = EmailTemplateCodes.BonusRequestReject;
                    break;
                case 4:
                    emailTemplateCode = EmailTemplateCodes.BonusRequestReturn;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.BonusRequest;
                    break;
            }

            EmailTemplate emailtemplate = null;
            // A non-null afterTrackEmailTemplateCode overrides the status mapping, and the
            // template is fetched directly by that code. Otherwise the template is looked up by
            // the status-derived code plus the owner's LevelCode, with null treated as 0, and null
            // as the third argument.
            if (afterTrackEmailTemplateCode != null)
            {
                emailtemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailtemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeinfo.LevelCode.GetValueOrDefault(), null);

            }


            // The body of this mapped DTO is rendered below, and its subject may be extended. The
            // template record itself is not changed here.
            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailtemplate);
            // Receiver names come from the email address list passed in, returned Arabic first,
            // then English.
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            #region get request signature Link
            string signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion

            // The signatory is the passed signatoryEmployee, with empty names when it is null. The
            // bonus amount, year and month come from the reloaded detail.
            var requestDto = new BonusRequestFields()
            {
                BonusDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                BonusAmount = masterRequest.BonusesRequestNavigations.BonusAmount,
                BonusYear = masterRequest.BonusesRequestNavigations.BonusYear,
                BonusMonth = masterRequest.BonusesRequestNavigations.BonusMonth,
                EmployeeCode = employeeinfo.EmployeeCode.ToString(),
                EmployeeName = employeeinfo.English_Name,
                EmployeeNameAr = employeeinfo.Arabic_Name,
                DepartmentName = employeeinfo.DepartmentName,
                DepartmentNameAr = employeeinfo.DepartmentNameAr,
                SectionName = employeeinfo.SectionName,
                SectionNameAr = employeeinfo.SectionNameAr,
                PositionName = employeeinfo.PositionName,
                PositionNameAr = employeeinfo.PositionNameAr,
                SignatureLink = signatureLink,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUserNameEn,
                ReceiverUserNameAr = receiverUserNameAr
            };

            // Only the body goes through RazorParse. The subject is used as stored, apart from the
            // optional append that follows.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(requestDto);
            // SubjectAppendCode selects the owner's Arabic or English name, added after a space.
            // Any other code adds an empty string, so the subject still gains a trailing space,
            // for example "Bonus request" becomes "Bonus request ".
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var appendSubject = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode)
                {

                    case SubjectAppendItems.RequestOwnerArabicName:
                        appendSubject = employeeinfo.Arabic_Name;
                        break;

                    case SubjectAppendItems.RequestOwnerEnglishName:
                        appendSubject = employeeinfo.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }

            return emailTemplateDto;
        }
        /// <summary>
        /// This builder is the change employee data email, and its emptype parameter carries the
        /// template status that the dispatcher passes. Unlike the bonus builder, it fills in a
        /// signatory when none is given.
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForChangeEmployeeDataRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {
            masterRequest = _mapper.Map<WfMasterRequestDto>(_unitOfWork.ChangeEmployeeDataRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));
            // When MainType is above zero, the change data detail is taken from the parent
            // request, and the parent link is then removed.
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                masterRequest.ChangeEmployeeDataRequest = masterRequest.ParentRequestNavigation.ChangeEmployeeDataRequest;
                masterRequest.ParentRequestNavigation = null;
            }
            // These lookups run on every call, even when a signatory was supplied, and they use
            // the request's CreatedBy user.
            var emptypeCod = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)SysRequestTypes.Bonus, masterRequest.CreatedBy, string.Empty);
            EmployeeDto managerEmp = GetEmployeeByUserType(emptypeCod, (int)SysRequestTypes.Bonus, masterRequest.CreatedBy);
            // A null signatoryEmployee is replaced by the employee resolved above, so the
            // signatory names in the fields come from that employee instead of being left empty.
            if (signatoryEmployee == null)
            {
                signatoryEmployee = managerEmp;
            }

            // The owner's info supplies the name, department, section and position fields and the
            // LevelCode for the template lookup.
            EmployeeInfo employeeinfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(masterRequest.EmployeeCode.GetValueOrDefault(), ApplicationContext.AppConfiguration.CurrentLanguage);
            EmailTemplateCodes emailTemplateCode;
            // emptype 2 selects Approve, 3 Reject and 4 Return, and any other value selects the
            // plain ChangeEmployeeDataRequest email.
            switch (emptype)
            {
                case 2:
                    emailTemplateCode = EmailTemplateCodes.ChangeEmployeeDataRequestApprove;
                    break;
                case 3:
                    emailTemplateCode = EmailTemplateCodes.ChangeEmployeeDataRequestReject;
                    break;
                case 4:
                    emailTemplateCode = EmailTemplateCodes.ChangeEmployeeDataRequestReturn;
                    break;
                default:
                    emailTemplateCode = EmailTemplateCodes.ChangeEmployeeDataRequest;
                    break;
            }

            EmailTemplate emailtemplate = null;
            // An explicit afterTrackEmailTemplateCode takes precedence. Without one, the template
            // depends on the status code and the owner's LevelCode, with null read as 0.
            if (afterTrackEmailTemplateCode != null)
            {
                emailtemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode((int)afterTrackEmailTemplateCode);
            }
            else
            {
                emailtemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailTemplateCode, employeeinfo.LevelCode.GetValueOrDefault(), null);

            }

            var emailTemplateDto = _mapper.Map<EmailTemplateDto>(emailtemplate);
            // Receiver names are built from lstMailAddresses in Arabic, then English order.
            GetReceiverUser(lstMailAddresses, out string receiverUserNameAr, out string receiverUserNameEn);
            #region get request signature Link
            string signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());
            #endregion
            // The fields hold the request notes and the yyyy-MM-dd date, the owner details, the
            // signatory (possibly the fallback employee), the receivers and the signature link.
            var requestDto = new ChangeEmployeeDataRequestFields()
            {
                RequestContent = masterRequest.Notes,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                EmployeeName = employeeinfo.English_Name,
                EmployeeNameAr = employeeinfo.Arabic_Name,
                DepartmentName = employeeinfo.DepartmentName,
                DepartmentNameAr = employeeinfo.DepartmentNameAr,
                SectionName = employeeinfo.SectionName,
                SectionNameAr = employeeinfo.SectionNameAr,
                PositionName = employeeinfo.PositionName,
                PositionNameAr = employeeinfo.PositionNameAr,
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameEn = receiverUserNameEn,
                ReceiverUserNameAr = receiverUserNameAr,
                SignatureLink = signatureLink
            };

            // The body is rendered against the change data fields, and the subject is not parsed.
            emailTemplateDto.Body = emailTemplateDto.Body.RazorParse(requestDto);
            // When an append code is set, the owner's Arabic or English name follows the subject
            // after a single space. Other codes leave just the trailing space.
            if (emailTemplateDto.SubjectAppendCode != null)
            {
                var appendSubject = string.Empty;
                switch ((SubjectAppendItems)emailTemplateDto.SubjectAppendCode)
                {
                    case SubjectAppendItems.RequestOwnerArabicName:
                        appendSubject = employeeinfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.RequestOwnerEnglishName:
                        appendSubject = employeeinfo.English_Name;
                        break;
                }
                emailTemplateDto.Subject = emailTemplateDto.Subject + " " + appendSubject;
            }
            return emailTemplateDto;
        }
        #endregion
    }
}
