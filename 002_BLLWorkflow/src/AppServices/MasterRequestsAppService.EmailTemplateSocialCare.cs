/*
 * Builds the email for a social care booking request by reloading the request from the repository,
 * choosing a signatory and a template, filling the template body with the booking fields and
 * optionally appending the requester's name to the subject. The passed masterRequest is used only
 * for its code and is then replaced by the reloaded copy. It relies on members of the partial
 * class, namely _unitOfWork, _mapper, GetEmployeeByUserType, GetReceiverUser and GetSignatureLink.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.FinancialRequests;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.Firebase;
using DALTATO.Firebase.Models;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace BLL.Workflow.AppServices
{
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        #region Social Care Requests Email Templates

        /// <summary>
        /// Refer to the Employee model for more information
        /// </summary>
        private EmailTemplateDto GetEmailTemplateForSocialCareRequest(WfMasterRequestDto masterRequest, byte emptype, EmployeeDto signatoryEmployee, List<EmployeeDto> lstMailAddresses, int? afterTrackEmailTemplateCode = null)
        {

            //Get the master request details
            var model = _unitOfWork.SocialCareRequestRepo.GetDetails(masterRequest.MasterRequestCode.GetValueOrDefault());
            // The caller's object is overwritten here. Only its MasterRequestCode was read above,
            // and a null code became 0.
            masterRequest = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(model);

            //If the hotel booking is related to the social care request , then the parent is in the same table
            if (masterRequest != null && masterRequest.MainType > 0)
            {
                // Every later field read goes through SocialCareRequestNavigations on this object,
                // so when MainType is above 0 the email shows the parent's booking data.
                masterRequest.SocialCareRequestNavigations = masterRequest.ParentRequestNavigation.SocialCareRequestNavigations;
                //do not assign parent request to the win form
                masterRequest.ParentRequestNavigation = null;
            }

            // The employee type is looked up from the request's CreatedBy user. That type then
            // decides which manager GetEmployeeByUserType returns as signatory.
            var requesterEmpType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser,
               masterRequest.CreatedBy, "");

            //Get the managers because they are general managers
            var signatory = GetEmployeeByUserType(requesterEmpType, (int)UserTypes.SpecificUser, masterRequest.CreatedBy);

            //if the executive is needed to be overridden : just for the general manager
            if (signatoryEmployee == null)
            {
                // A signatory passed in by the caller takes priority. Otherwise the manager
                // resolved for the requester is used, so the signatory name fields below get a
                // value.
                signatoryEmployee = signatory;
            }

            //Get the requester or the current logged in user info
            var requesteInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(signatory.EmployeeCode,
                ApplicationContext.AppConfiguration.CurrentLanguage);


            EmailTemplateCodes emailCode;

            // Picks the template kind from emptype: 2 gives the follower template, 3 gives the
            // observer template, and any other value, such as 0 or 1, gives the standard booking
            // request template.
            switch (emptype)
            {
                case 2:
                    emailCode = EmailTemplateCodes.SocialCareBookingRequestFllower;
                    break;
                case 3:
                    emailCode = EmailTemplateCodes.SocialCareBookingRequestObserver;
                    break;
                default:
                    emailCode = EmailTemplateCodes.SocialCareBookingRequest;
                    break;
            }


            // An explicit afterTrackEmailTemplateCode wins and is looked up by code alone. Without
            // it, the template comes from emailCode plus the level code of the signatory's
            // employee info, with 0 used when that level is null.
            EmailTemplate emailTemplate = null;
            EmailTemplateDto model2;
            //if the email template has been sent at the 1/2/3 level 
            if (afterTrackEmailTemplateCode.HasValue)
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplateByCode(afterTrackEmailTemplateCode.GetValueOrDefault());
            else
                emailTemplate = _unitOfWork.WfCommenRepo.GetEmailTemplate((int)emailCode, requesteInfo.LevelCode.GetValueOrDefault());

            model2 = _mapper.Map<EmailTemplateDto>(emailTemplate);

            //Get the mail receiver to assign the email to
            GetReceiverUser(lstMailAddresses, out string receiverUserName, out string receiverUserNameEn);

            //Send the root link to the mail
            var signatureLink = GetSignatureLink(masterRequest.RequestTypeCodeNavigation, masterRequest.MasterRequestCode.GetValueOrDefault());

            // All values are passed as strings. Dates use the yyyy-MM-dd format, and a null Cost
            // becomes "0". Both Arabic and English names are included so either language's
            // template can use them.
            var requestFields = new SocialCareRequestFields
            {
                StartBookingDate = masterRequest.SocialCareRequestNavigations.StartBookingDate.ToString("yyyy-MM-dd"),
                EndBookingDate = masterRequest.SocialCareRequestNavigations.EndBookingDate.ToString("yyyy-MM-dd"),
                HotelName = masterRequest.SocialCareRequestNavigations.HotelName,
                RoomType = masterRequest.SocialCareRequestNavigations.RoomType,
                IndividualsNumber = masterRequest.SocialCareRequestNavigations.IndividualsNumber.ToString(),
                Cost = masterRequest.SocialCareRequestNavigations.Cost.GetValueOrDefault().ToString(),
                LoanInstallments = masterRequest.SocialCareRequestNavigations.LoanInstallments.ToString(),
                SocialCareTypeName = masterRequest.SocialCareRequestNavigations.SocialCareTypeCodeNavigation.Arabic_Name,
                SocialCareTypeNameEn = masterRequest.SocialCareRequestNavigations.SocialCareTypeCodeNavigation.Name,
                RequestDate = masterRequest.RequestDate.GetValueOrDefault().ToString("yyyy-MM-dd"),
                SignatoryName = signatoryEmployee == null ? string.Empty : signatoryEmployee.English_Name,
                SignatoryNameAr = signatoryEmployee == null ? string.Empty : signatoryEmployee.Arabic_Name,
                ReceiverUserNameAr = receiverUserName,
                ReceiverUserNameEn = receiverUserNameEn,
                SignatureLink = signatureLink
            };

            // The template body is replaced by the result of RazorParse, with requestFields as its
            // model.
            model2.Body = model2.Body.RazorParse(requestFields);

            //Set the subject
            if (model2.SubjectAppendCode != null)
            {
                string text = string.Empty;
                // Only the two requester-name codes add text. Any other code leaves text empty, so
                // the subject just gains a trailing space. For example, "Booking Request" with
                // EnglishRequesterName becomes "Booking Request " followed by the English name.
                switch ((SubjectAppendItems)model2.SubjectAppendCode)
                {
                    case SubjectAppendItems.ArabicRequesterName:
                        text = requesteInfo.Arabic_Name;
                        break;
                    case SubjectAppendItems.EnglishRequesterName:
                        text = requesteInfo.English_Name;
                        break;
                }
                model2.Subject = model2.Subject + " " + text;
            }

            // The caller receives the mapped template DTO with its body and subject filled in.
            // Sending the email is not done here.
            return model2;
        }
        #endregion
    }
}
