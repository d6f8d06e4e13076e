/*
 * Sends the e-mail, in-app and Firebase mobile notifications for workflow requests, finds mail
 * recipients by user type, builds signature links, and saves, loads and removes request
 * attachments in Azure storage or a local folder. Every mail path reads the SendMailData property,
 * so the caller must set it before calling any mail method. When its IsGeneralPassword flag is on,
 * UpdateMailingList (or the same step inline) rewrites each recipient address to the configured
 * alternate address. Recipient lookups go through GetEmployeeByUserType, which returns an
 * EmployeeDto built by MapFromEmployee or MapFromSecurityUser. The WFWorkedAzure config value
 * picks Azure or local storage in each attachment method, and IsInsideFolder keeps local file
 * names inside their target folder.
 */
using AutoMapper;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using Models.Workflow;
using Models.Workflow.Resource;
using DALTATO.Dapper;
using DALTATO.Encryption;
using DALTATO.Exceptions;
using DALTATO.Firebase;
using DALTATO.Firebase.Models;
using DALTATO.ExtensionMethods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading.Tasks;
using SharedKernel.Global;
namespace BLL.Workflow.AppServices {
    public class WFCommonRequestFunctions {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IMapper _mapper;
        public LogData LogData { get; set; }
        /// <summary>
        /// Must be assigned before SendSignaturedMail, SendRequestMail or UpdateMailingList runs,
        /// because each of them reads IsGeneralPassword or IsSendMail from it.
        /// </summary>
        public SendMailData SendMailData { get; set; }
        public WFCommonRequestFunctions(IUnitOfWork unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }
        #region Public Methods
        /// <summary>
        /// Does nothing unless the request type has SendEmailNotification. Sends in this order:
        /// track recipients (DepartmentApproval 1 only), the requester employee, the creator when
        /// Approved is 2, then the next user or, with no next user and Approved 1, the creator.
        /// IsSendMail is passed into each send call instead of gating the method. Worked case:
        /// Approved 2 with a next user mails the creator once in the first check and the next user
        /// with sendingEmailTemplate. Approved 1 with a next user mails only the next user.
        /// </summary>
        public void SendSignaturedMail(SignatureMailDto model)
        {
            var emailTemplate = model.emailTemplate;
            var sendingEmailTemplate = model.sendingEmailTemplate;
            int NextUserTrackCode = model.NextUserTrackCode;
            // This stays empty unless IsGeneralPassword is on, and UpdateMailingList writes it
            // only under that same flag, so the empty value is never written to an address.
            string alternateReceiveEmail = string.Empty;
            if (SendMailData.IsGeneralPassword)
                alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
            var _RequestType = _unitOfWork.WfCommenRepo.GetRequestType(model.RequestTypeId);
            if (_RequestType.SendEmailNotification)
            {
                // The track's extra recipients are mailed only for department approval value 1.
                // Both the user-type list and the fixed address below are read from the track row.
                if (model.DepartmentApproval == 1)
                {
                    var track = _unitOfWork.TrackRepo.GetById(model.TrackCode);
                    if (!string.IsNullOrEmpty(track.SendEmailAfterTrackToUserTypes))
                    {
                        // Parses a list such as "3,7" into [3, 7]. Spaces around a number are
                        // accepted, but an empty entry such as "3,,7" makes int.Parse throw a
                        // FormatException.
                        var userTypes = track.SendEmailAfterTrackToUserTypes.Split(',').Select(int.Parse).ToList();
                        foreach (var item in userTypes)
                        {
                            var empTypeId = _unitOfWork.EmployeeRepo.GetEmployeeType(model.EmployeeId ?? 0, item, null);
                            var recipient = GetEmployeeByUserType(empTypeId, item, null);
                            // A missing recipient stops the whole method with CustomException
                            // unless SkippSendEmailAfterTrack is set. With that flag set, the user
                            // type is skipped. Mails already sent for earlier types in the list
                            // are not undone.
                            if (recipient == null && !track.SkippSendEmailAfterTrack)
                                throw new CustomException(WorkflowCommonRes.MsgCantSaveSignatureBecauseSendEmailAfterTrackToUserTypeNotExist);
                            // Each recipient is sent separately as a one-element list, so each
                            // send call carries a single address.
                            if (recipient != null)
                            {
                                List<EmployeeDto> bccMailingList = new List<EmployeeDto> { recipient };
                                UpdateMailingList(bccMailingList, alternateReceiveEmail);
                                ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, bccMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);
                            }
                        }
                    }
                    // SendEmailAfterTrack holds a mail address itself, so a bare EmployeeDto with
                    // only EMail set carries it through UpdateMailingList and the send call.
                    if (!string.IsNullOrEmpty(track.SendEmailAfterTrack))
                    {
                        var emp = new EmployeeDto();
                        emp.EMail = track.SendEmailAfterTrack;
                        List<EmployeeDto> bccMailingList = new List<EmployeeDto> { emp };
                        UpdateMailingList(bccMailingList, alternateReceiveEmail);
                        ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, bccMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);
                    }
                }

                int? requesterUserId = null;
                // An EmployeeId of 0 is treated the same as null, so no requester mail, requester
                // user id or in-app notification is produced.
                if (model.EmployeeId != null && model.EmployeeId != 0)
                {
                    //Notification to Requester employee
                    var toMailingList = MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(model.EmployeeId));
                    List<EmployeeDto> _toMailingList = new List<EmployeeDto> { toMailingList };
                    UpdateMailingList(_toMailingList, alternateReceiveEmail);
                    ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, _toMailingList, null, null, emailTemplate.Subject, emailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);

                    // requesterUserId stays null when there is no employee, and the requester-user checks
                    // below then compare null with RequestCreatedBy.
                    requesterUserId = _unitOfWork.SecurityUserRepo.GetUserIdByEmployeeCode(model.EmployeeId ?? 0);
                    // The in-app notification goes only to the requester's security user. When the
                    // employee has no linked user, requesterUserId ?? 0 addresses user 0.
                    if (model.Approved == 1 || model.Approved == 2)
                    {
                        // اذا كان ارسل لشخص لموظف وهناك خطوة اعتماد بنفس الوظيقة(محددة في الإجراءات) فلا نريد ارسال اشعار الاعتماد او الرفض له
                        if (model.IsHaveFinal == false)
                        {
                            // GetClientDateTime converts the UTC time to the server's local time
                            // zone before it is stored as the notification's CreationDate.
                            var clientDateTime = GetClientDateTime(DateTime.UtcNow);
                            SendWorkFlowNotificationToUser(clientDateTime, (int)model.RequestId, emailTemplate, requesterUserId ?? 0, model.UserId);
                        }
                    }
                }
                // With Approved 2 the creator is mailed here, independently of the next-user
                // branch below. The creator is looked up as a SpecificUser, so
                // GetEmployeeByUserType falls back to the creator's SecurityUser record when no
                // employee type is found.
                if (model.Approved == 2)
                {
                    if (requesterUserId != model.RequestCreatedBy)
                    {
                        //Notification to Requester user
                        int? empTypeIdRequester = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, model.RequestCreatedBy);
                        var requesterUser = GetEmployeeByUserType(empTypeIdRequester, (int)UserTypes.SpecificUser, model.RequestCreatedBy);
                        List<EmployeeDto> _requesterUser = new List<EmployeeDto> { requesterUser };
                        UpdateMailingList(_requesterUser, alternateReceiveEmail);
                        ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, _requesterUser, null, null, emailTemplate.Subject, emailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);
                    }
                }
                // NextUserTrackCode is used as a user id for the SpecificUser lookup, and 0 means
                // there is no next user. This mail is the only one that uses sendingEmailTemplate
                // instead of emailTemplate.
                if (NextUserTrackCode != 0)
                {
                    //Notification to Next User
                    int? empTypeIdNext = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, NextUserTrackCode);
                    var NextUser = GetEmployeeByUserType(empTypeIdNext, (int)UserTypes.SpecificUser, NextUserTrackCode);
                    List<EmployeeDto> _nextUser = new List<EmployeeDto> { NextUser };
                    UpdateMailingList(_nextUser, alternateReceiveEmail);
                    ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, _nextUser, null, null, sendingEmailTemplate.Subject, sendingEmailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);
                }
                else
                {
                    // The creator is mailed only for Approved 1 here. Approved 2 already mailed
                    // the creator above, so this branch does not send that mail a second time.
                    if (model.Approved == 1)
                    {
                        if (requesterUserId != model.RequestCreatedBy)
                        {
                            //Notification to Requester user
                            int? empTypeIdRequester = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)UserTypes.SpecificUser, model.RequestCreatedBy);
                            var requesterUser = GetEmployeeByUserType(empTypeIdRequester, (int)UserTypes.SpecificUser, model.RequestCreatedBy);
                            List<EmployeeDto> _requesterUser = new List<EmployeeDto> { requesterUser };
                            UpdateMailingList(_requesterUser, alternateReceiveEmail);
                            ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeId, model.TrackCode, _requesterUser, null, null, emailTemplate.Subject, emailTemplate.Body, model.RequestId, model.UserId, SendMailData.IsSendMail);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Builds one Notification with a single unread NotificationUser and an empty URL. It then
        /// commits at once, so the notification is stored within this call and not with a later
        /// commit by the caller.
        /// </summary>
        public void SendWorkFlowNotificationToUser(DateTime clientDateTime, int requestCode, EmailTemplateDto emailTemplate, int userId, int createdBy)
        {
            Notification notification = new Notification
            {
                NotificationTypeCode = emailTemplate.EmailTemplateTypeCode,
                EntityCode = requestCode,
                Subject = emailTemplate.Subject,
                Body = emailTemplate.Body,
                CreatedBy = createdBy,
                CreationDate = clientDateTime,
                NotificationUrl = "",
            };
            notification.NotificationUsers.Add(new NotificationUser
            {
                UserCode = userId,
                IsReaded = false
            });
            _unitOfWork.NotificationRepo.Add(notification);
            _unitOfWork.Commit();
        }
        /// <summary>
        /// Unlike SendSignaturedMail, this checks IsSendMail as well as the request type's flag
        /// before sending. The alternate-address rewrite changes the caller's own EmployeeDto
        /// objects in sendMailDto.lstMailAddresses.
        /// </summary>
        public void SendRequestMail(SendCommonMailDto sendMailDto)
        {
            var _RequestType = _unitOfWork.WfCommenRepo.GetRequestType(sendMailDto.RequestTypeId);
            if (SendMailData.IsSendMail && _RequestType.SendEmailNotification)
            {
                if (SendMailData.IsGeneralPassword)
                {
                    var alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
                    sendMailDto.lstMailAddresses.ForEach((x) => { x.EMail = alternateReceiveEmail; });
                }
                ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)sendMailDto.RequestTypeId, sendMailDto.TrackCode, sendMailDto.lstMailAddresses, null, null, sendMailDto.EmailTemplateDto.Subject, sendMailDto.EmailTemplateDto.Body, sendMailDto.RequestId, sendMailDto.ActionBy, SendMailData.IsSendMail);
            }
        }
        /// <summary>
        /// Changes the EmployeeDto objects in place and gives every entry the same address. When
        /// IsGeneralPassword is off, the list is left unchanged.
        /// </summary>
        public void UpdateMailingList(List<EmployeeDto> toMailingList, string alternateReceiveEmail)
        {
            if (SendMailData.IsGeneralPassword)
            {
                toMailingList.ForEach((x) => { x.EMail = alternateReceiveEmail; });
            }
        }

        /// <summary>
        /// Looks up the user type by id twice through the repository, once per branch. It returns
        /// ArabicName when the current language is Arabic and Name otherwise.
        /// </summary>
        public string GetUserTypeName(int userTypeId)
        {
            if (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic)
                return _unitOfWork.SecurityUserRepo.GetUserTypeById(userTypeId).ArabicName;
            else
                return _unitOfWork.SecurityUserRepo.GetUserTypeById(userTypeId).Name;
        }

        /// <summary>
        /// Reads the UserType row through the given connection with a parameterised Dapper query
        /// instead of the unit of work. The name is chosen by language in the same way.
        /// </summary>
        public string GetUserTypeName(int userTypeId, string connection)
        {
            var userType = DapperDataLayer.Query<UserType>(connection, "SELECT *  FROM UserType WHERE UserTypeCode=@UserTypeCode", new Dictionary<string, object> { { "UserTypeCode", userTypeId } }).FirstOrDefault();
            if (ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic)
                return userType.ArabicName;
            else
                return userType.Name;
        }
        /// <summary>
        /// Picks where the recipient comes from. With a type code above 50 and no employee type
        /// (null or 0), HaveEmployee decides between the employee lookup and the security-user
        /// lookup. SpecificUser with no employee type maps the SecurityUser found by userId. Every
        /// other case, including a code above 50 with a non-zero employee type, maps the employee
        /// found by employeeTypeId.
        /// </summary>
        public EmployeeDto GetEmployeeByUserType(int? employeeTypeId, int userType, int? userId)
        {
            if (userType > 50)
            {
                if (employeeTypeId == null || employeeTypeId == 0 || employeeTypeId == null)
                {
                    var haveEmpl = _unitOfWork.SecurityUserRepo.GetUserTypeById(userType).HaveEmployee;
                    if (haveEmpl == true)
                        return MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(employeeTypeId));
                    else
                    {
                        // With no userId given, the user comes from GetSecurityUserByType for this
                        // type code, and that user's SecurityUserCode is then used for the lookup.
                        if (userId == null)
                            userId = _unitOfWork.SecurityUserRepo.GetSecurityUserByType(userType).SecurityUserCode;
                        var res = _unitOfWork.EmployeeRepo.GetEmployeeTargetByUser(userId);
                        return MapFromSecurityUser(res);
                    }
                }
            }
            if (userType == (int)UserTypes.SpecificUser)
            {
                if (employeeTypeId == null || employeeTypeId == 0 || employeeTypeId == null)
                    return MapFromSecurityUser(_unitOfWork.EmployeeRepo.GetEmployeeTargetByUser(userId));
            }
            return MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(employeeTypeId));
        }

        /// <summary>
        /// Follows the same decision as the overload above but reads through the given connection.
        /// A missing UserType row gives false from FirstOrDefault, so the security-user path is
        /// taken. Unlike the other overload, it returns null at the end when employeeTypeId is null
        /// or 0 and neither branch applied.
        /// </summary>
        public EmployeeDto GetEmployeeByUserType(int? employeeTypeId, int userType, int? userId, string connection)
        {
            if (userType > 50)
            {
                if (employeeTypeId == null || employeeTypeId == 0 || employeeTypeId == null)
                {
                    var haveEmpl = DapperDataLayer.Query<bool>(connection, "SELECT HaveEmployee  FROM UserType WHERE UserTypeCode=@UserTypeCode", new Dictionary<string, object> { { "UserTypeCode", userType } }).FirstOrDefault();
                    if (haveEmpl == true)
                        return MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(employeeTypeId, connection));
                    else
                    {
                        if (userId == null)
                            userId = DapperDataLayer.Query<int?>(connection, "SELECT SecurityUserCode  FROM SecurityUser WHERE UserTypeCode=@UserTypeCode", new Dictionary<string, object> { { "UserTypeCode", userType } }).FirstOrDefault();
                        var res = _unitOfWork.EmployeeRepo.GetEmployeeTargetByUser(userId, connection);
                        return MapFromSecurityUser(res);
                    }
                }
            }
            if (userType == (int)UserTypes.SpecificUser)
            {
                if (employeeTypeId == null || employeeTypeId == 0 || employeeTypeId == null)
                    return MapFromSecurityUser(_unitOfWork.EmployeeRepo.GetEmployeeTargetByUser(userId, connection));
            }
            if (employeeTypeId != null && employeeTypeId != 0)
            {
                return MapFromEmployee(_unitOfWork.EmployeeRepo.GetEmployeeTargetByEmployee(employeeTypeId, connection));
            }
            return null;
        }
        /// <summary>
        /// Maps the delegator, not the delegate, and needs DelegatorEmployee loaded on the
        /// delegation. UserId becomes 0 when the delegator has no security user. DelegationId is
        /// carried so the recipient can be traced back to the delegation.
        /// </summary>
        public EmployeeDto MapFromEmpDelegation(EmpDelegation empDelegation)
        {
            if (empDelegation == null) return null;
            var userId = _unitOfWork.SecurityUserRepo.GetUserIdByEmployeeCode(empDelegation.DelegatorId);
            return new EmployeeDto
            {
                EmployeeCode = empDelegation.DelegatorId,
                EMail = empDelegation.DelegatorEmployee.Email,
                Name = AutoMapping.IsArabic ? empDelegation.DelegatorEmployee.ArabicName : empDelegation.DelegatorEmployee.Name,
                English_Name = empDelegation.DelegatorEmployee.Name,
                Arabic_Name = empDelegation.DelegatorEmployee.ArabicName,
                LevelCode = empDelegation.DelegatorEmployee.LevelCode,
                DelegationId = empDelegation.DelegationId,
                UserId = userId ?? 0
            };
        }
        /// <summary>
        /// Fills only the mail, names and UserId. EmployeeCode and LevelCode keep their defaults
        /// because a SecurityUser row supplies neither.
        /// </summary>
        public EmployeeDto MapFromSecurityUser(SecurityUser securityUser)
        {
            return new EmployeeDto
            {
                EMail = securityUser.Email,
                Name = AutoMapping.IsArabic ? securityUser.Arabic_Name : securityUser.Name,
                English_Name = securityUser.Name,
                Arabic_Name = securityUser.Arabic_Name,
                UserId = securityUser.SecurityUserCode
            };
        }

        /// <summary>
        /// UserId comes from the first linked SecurityUser, or 0 when the employee has none. Name
        /// holds the Arabic or English name depending on AutoMapping.IsArabic, and both forms are
        /// also kept separately.
        /// </summary>
        public EmployeeDto MapFromEmployee(Employee employee)
        {
            if (employee == null) return null;
            return new EmployeeDto
            {
                EmployeeCode = employee.EmployeeCode,
                EMail = employee.Email,
                Name = AutoMapping.IsArabic ? employee.ArabicName : employee.Name,
                LevelCode = employee.LevelCode,
                English_Name = employee.Name,
                Arabic_Name = employee.ArabicName,
                UserId = employee.SecurityUsers.FirstOrDefault()?.SecurityUserCode ?? 0
            };
        }
        /// <summary>
        /// Returns null when the user has no EmployeeCode. Otherwise only the code and the two name
        /// forms are filled, and the mail and UserId are left unset.
        /// </summary>
        public EmployeeDto GetEmployeeNameByUserId(int actionBy)
        {
            var user = _unitOfWork.SecurityUserRepo.GetById(actionBy);
            if (!user.EmployeeCode.HasValue)
                return null;

            var employee = _unitOfWork.EmployeeRepo.GetEmployeeName(user.EmployeeCode.GetValueOrDefault());
            return new EmployeeDto
            {
                EmployeeCode = user.EmployeeCode.GetValueOrDefault(),
                Arabic_Name = employee.ArabicName,
                English_Name = employee.Name
            };
        }

        /// <summary>
        /// Reads the file "0.Png" from the employee's Azure storage and returns it as base64. A
        /// missing file and any exception both give an empty string.
        /// </summary>
        public async Task<string> GetImagesUserAzure(string employeeCode)
        {
            try
            {
                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, employeeCode);
                var EmployeeFile = await _azureStorageManagement.ReadEmployeeFile("0.Png");
                if (EmployeeFile != null)
                {
                    return Convert.ToBase64String(EmployeeFile, 0, EmployeeFile.Length);
                }
                else return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Returns a web URL rather than file content, unlike the Azure variant, which returns
        /// base64. A trailing slash is added to ErpPublishURL only when it lacks one.
        /// </summary>
        public string GetImagesUserNotAzure(string employeeCode)
        {
            try
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                var fixedPath = ApplicationContext.AppConfiguration.ErpPhysicalPath;
                // A missing publish URL returns empty before the disk is checked.
                if (ApplicationContext.AppConfiguration.ErpPublishURL == null)
                    return string.Empty;
                var url = ApplicationContext.AppConfiguration.ErpPublishURL.EndsWith('/') ? ApplicationContext.AppConfiguration.ErpPublishURL : ApplicationContext.AppConfiguration.ErpPublishURL + "/";

                // The disk path uses "0.Png" and the web path uses "0.png"; the URL is returned
                // only when the file exists on disk.
                var sourcePath = Path.Combine(fixedPath + "_DC/" + ApplicationContext.ConnectionManager.Branch.DCenterFolderName + "/EmployeesImage/" + employeeCode + "/", "0.Png");
                var sourcePathWEB = url + "_DC/" + ApplicationContext.ConnectionManager.Branch.DCenterFolderName + "/EmployeesImage/" + employeeCode + "/0.png";
                if (File.Exists(sourcePath))
                {
                    return sourcePathWEB;
                }
                else return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
        #endregion
        #region FirebaseNotification
        /// <summary>
        /// Keeps only the users returned by GetUsersFromMobileToken, removes duplicates, and
        /// returns with nothing sent when none remain. Each remaining user gets one model with
        /// their own token list and the Arabic or default text.
        /// </summary>
        protected void SendFirebaseNotification(FirebaseNotificationCommenDto firebaseNotification)
        {
            var userIdz = firebaseNotification.UserIdz;
            userIdz = _unitOfWork.SecurityUserRepo.GetUsersFromMobileToken(userIdz).Distinct().ToList();
            if (userIdz.Count == 0)
            {
                return;
            }
            List<FirebaseNotificationModel> listFirebaseNotificationModel = new List<FirebaseNotificationModel>();
            foreach (var item in userIdz)
            {
                FirebaseNotificationModel firebaseNotificationModel = new FirebaseNotificationModel();
                firebaseNotificationModel.UserFcmTokenLst = _unitOfWork.SecurityUserRepo.GetUserFcmToken(item);
                string strBody; string strTitle;
                // The language test lowercases MobileLang, so "AR" and "ar" both select the Arabic
                // title and body.
                if (_unitOfWork.SecurityUserRepo.GetById(item).MobileLang.ToLower() == "ar")
                {
                    strBody = firebaseNotification.MobileNotificationTemplate.Arabic_Body;
                    strTitle = firebaseNotification.MobileNotificationTemplate.Arabic_Title;
                }
                else
                {
                    strBody = firebaseNotification.MobileNotificationTemplate.Body;
                    strTitle = firebaseNotification.MobileNotificationTemplate.Title;
                }
                firebaseNotificationModel.Status = 1;
                firebaseNotificationModel.Message = strBody;
                firebaseNotificationModel.Title = strTitle;
                listFirebaseNotificationModel.Add(firebaseNotificationModel);
            }
            // The extra data is serialised once after the loop and the same JSON string is
            // attached to every message, then all messages go out in one SendNotification call.
            string strMoreDataJson = JsonConvert.SerializeObject(firebaseNotification.FirebaseRequestDataDto);
            listFirebaseNotificationModel.ForEach(p => { p.MoreDataJson = strMoreDataJson; });
            FirebaseNotification.SendNotification(listFirebaseNotificationModel);
        }

        /// <summary>
        /// Replaces any UserIdz the caller set. When NextUserId is above 0, only the next user is
        /// notified, with RequestStatus 0. Otherwise the creator (AddBy) is notified, plus the
        /// requester's user when it differs. Example: AddBy 7 and a requester user of 9 give [7,
        /// 9]. A requester user of 7 gives [7].
        /// </summary>
        protected void SendFirebaseNotificationSig(FirebaseNotificationCommenDto firebaseNotification)
        {
            firebaseNotification.UserIdz = new List<int>();
            if (firebaseNotification.NextUserId > 0)
            {
                firebaseNotification.FirebaseRequestDataDto.RequestStatus = 0;
                firebaseNotification.UserIdz.Add(firebaseNotification.NextUserId);
                SendFirebaseNotification(firebaseNotification);
            }
            else
            {
                //Notificaton to creator
                firebaseNotification.UserIdz.Add(firebaseNotification.AddBy);
                //Notificaton to requester
                if (firebaseNotification.EmployeeCode != null)
                {
                    var RequesterUserIdz = _unitOfWork.SecurityUserRepo.GetUserIdByEmployeeCode(firebaseNotification.EmployeeCode ?? 0);
                    if (RequesterUserIdz != null && RequesterUserIdz != firebaseNotification.AddBy)
                    {
                        firebaseNotification.UserIdz.Add(RequesterUserIdz.Value);
                    }
                }
                SendFirebaseNotification(firebaseNotification);
            }
        }
        #endregion
        /// <summary>
        /// Builds an HTML anchor from the publish URL, the request type's area, controller and
        /// action, the request id and the encrypted branch id. The config text becomes the link
        /// text. The config value is read before the null-URL check, and a null URL returns an
        /// empty string.
        /// </summary>
        public string GetSignatureLink(WfRequestTypeDto requestType, double requestId)
        {
            var RedirectLinkText = _unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.RedirectLinkText));
            if (ApplicationContext.AppConfiguration.ErpPublishURL == null)
                return string.Empty;
            var url = ApplicationContext.AppConfiguration.ErpPublishURL.EndsWith('/') ? ApplicationContext.AppConfiguration.ErpPublishURL : ApplicationContext.AppConfiguration.ErpPublishURL + "/";
            return string.Format("<a href='{0}{1}/{2}/{3}?requestId={4}&branchId={5}'>{6}</a>",
                url, requestType.NotifSignCountArea, requestType.NotifSignCountController, requestType.NotifSignCountAction,
                requestId, EncryptionManager.EncryptUrl(ApplicationContext.AppConfiguration.BranchId.ToString()), RedirectLinkText);
        }
        /// <summary>
        /// TimeZoneInfo.Local is the time zone of the machine running this code, so a UTC input is
        /// shifted by that machine's offset.
        /// </summary>
        protected DateTime GetClientDateTime(DateTime dateTime)
        {
            return TimeZoneInfo.ConvertTime(dateTime, TimeZoneInfo.Local);
        }
        #region Images Files
        /// <summary>
        /// Saves a request's attachments. Azure mode uploads each entry that has base64 content
        /// into a folder built from WorkFlowFolder, the request code padded to seven digits (42
        /// gives "0000042") and the type padded to three (5 gives "005"). Local mode writes the
        /// files, then treats the list as the full set of files to keep.
        /// </summary>
        public async Task SaveAttachmentListFiles(List<RequestsFileDto> requestsFile, double requestCode, int requestType)
        {
            AzureStorageManagement _azureStorageManagement;
            if (requestsFile != null && requestsFile.Any() && requestsFile.Count() > 0)
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    var requestId = requestCode.ToString("0000000");
                    _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, requestId, requestType.ToString("000"));
                    // Each upload is awaited in turn, so all finish before the method returns and
                    // an upload failure reaches the caller; each temp file is deleted after its own
                    // upload completes.
                    await requestsFile.ForEachAsync(async p =>
                    {
                        if (!string.IsNullOrEmpty(p.Filebase64))
                        {
                            byte[] imageBytes = Convert.FromBase64String(p.Filebase64);
                            using (MemoryStream ms = new MemoryStream(imageBytes))
                            {
                                await _azureStorageManagement.UploadFile(p.FileName, ms);
                            }
                            DeleteFileFromTemp(p.FileName);
                        }
                    });
                }
                else
                {
                    // Entries without Filebase64 are not rewritten, but their names still count as
                    // kept below. Existing attachments can therefore be passed by name only.
                    LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                    var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment(requestCode, (RequestType)requestType);
                    requestsFile.ForEach(p =>
                    {
                        if (!string.IsNullOrEmpty(p.Filebase64) && IsInsideFolder(destinationPath, p.FileName))
                        {
                            _localStorageManagement.SaveFile(destinationPath, p.Filebase64, p.FileName);
                        }
                    });

                    DirectoryInfo sourceDir = new DirectoryInfo(destinationPath);
                    var files = sourceDir.GetFiles();
                    // Any file in the request folder whose name is not in the list is deleted. The
                    // comparison is case-sensitive, so "A.pdf" in the folder does not match
                    // "a.pdf" in the list. The temp copy is removed for every file found, whether
                    // kept or deleted.
                    foreach (var file in files)
                    {
                        if (!requestsFile.Where(p => p.FileName == file.Name).Any())
                        {
                            file.Delete();
                        }
                        DeleteFileFromTemp(file.Name);
                    }
                }
            }
        }
        /// <summary>
        /// The temp folder is TempArchiveFolder joined by plain concatenation with the acting
        /// user's id padded to seven digits (user 15 gives "0000015"). The folder value therefore
        /// needs its own trailing separator for this to be a subfolder.
        /// </summary>
        protected string GetWorkFlowSourceFileAttachment(string fileName)
        {
            var sourceFilePath = ApplicationContext.ConnectionManager.ActionBy.ToString("0000000");
            return Path.Combine(ApplicationContext.AppConfiguration.TempArchiveFolder + sourceFilePath, fileName);
        }
        /// <summary>
        /// Path.Combine with an empty name returns the folder itself, which becomes the base for
        /// the containment check. Names that resolve outside that folder are left alone without an
        /// error.
        /// </summary>
        private void DeleteFileFromTemp(string fileName)
        {
            var baseFolder = GetWorkFlowSourceFileAttachment(string.Empty);
            if (!IsInsideFolder(baseFolder, fileName))
                return;
            var filepath = GetWorkFlowSourceFileAttachment(fileName);
            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }
        }
        /// <summary>
        /// Both paths are resolved to full form before comparing, and the comparison ignores case.
        /// With base "/data/t/", the name "a.txt" passes and "../x.txt" fails. A name that resolves
        /// to the base itself, such as ".", fails the length check. An empty name is rejected, and
        /// an empty base means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) && fullPath.Length > basePath.Length;
        }

        /// <summary>
        /// Only request type 50 gets mail attachments. Every other type returns null, even when a
        /// list was passed in. Outside add mode the content is loaded from storage first, while add
        /// mode uses the base64 already on the entries. New attachments are appended to the passed
        /// list, and that same list is returned.
        /// </summary>
        protected async Task<List<Attachment>> CheckGetAttachmentTomail(List<RequestsFileDto> requestsFile, List<Attachment> attachments, double requestCode, int requestType, bool isAddMode = false)
        {
            bool manageFilesInEmail = false;
            if (requestType == 50)
                manageFilesInEmail = true;

            if (manageFilesInEmail && requestsFile != null && requestsFile.Any() && requestsFile.Count() > 0)
            {
                if (!isAddMode)
                    await GetAttachmentListFiles(requestsFile, requestCode, requestType);
                requestsFile.ForEach(p =>
                {
                    if (!string.IsNullOrEmpty(p.Filebase64))
                    {
                        Attachment messageAttachment = new Attachment(new MemoryStream(Convert.FromBase64String(p.Filebase64)), p.FileName);
                        attachments.Add(messageAttachment);
                    }
                });
            }
            else
                attachments = null;
            return attachments;
        }
        /// <summary>
        /// Fills Filebase64 on the given entries in place from Azure or local storage. Any
        /// exception is caught and ignored, so entries loaded before the failure keep their new
        /// content and the rest keep what they had.
        /// </summary>
        public async Task GetAttachmentListFiles(List<RequestsFileDto> requestsFile, double requestCode, int requestType, bool copyFile = false)
        {
            try
            {
                if (requestsFile?.Any() == true)
                {
                    if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                    {
                        await GetAttachmentAzureListFiles(requestsFile, requestType, requestCode);
                    }
                    else
                    {
                        GetAttachmentNotAzureListFiles(requestsFile, requestType, requestCode);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Reads the files one by one and replaces each entry's Filebase64. An exception on one
        /// file ends the loop and is ignored, so later entries are left as they were.
        /// </summary>
        public async Task GetAttachmentAzureListFiles(List<RequestsFileDto> requestsFiles, int requestTypeCode, double? requestCode)
        {
            try
            {
                var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var FileReqNo = (requestCode ?? 0).ToString("0000000");
                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, FileReqNo, requestTypeCode.ToString("000"));
                foreach (var item in requestsFiles)
                {
                    byte[] getImages = await _azureStorageManagement.ReadFile(item.FileName);
                    string imageBase64Data = Convert.ToBase64String(getImages, 0, getImages.Length);
                    item.Filebase64 = imageBase64Data;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Skips names that resolve outside the request folder and files that do not exist. Those
        /// entries keep whatever Filebase64 they already had.
        /// </summary>
        private void GetAttachmentNotAzureListFiles(List<RequestsFileDto> requestsFiles, int requestTypeCode, double? requestCode)
        {
            LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
            var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment((requestCode ?? 0), (RequestType)requestTypeCode);

            requestsFiles.ForEach(p =>
            {
                if (!IsInsideFolder(destinationPath, p.FileName))
                    return;
                var filepath = Path.Combine(destinationPath, p.FileName);
                if (File.Exists(filepath))
                {
                    var getImages = _localStorageManagement.ReadFile(filepath);
                    p.Filebase64 = Convert.ToBase64String(getImages, 0, getImages.Length);
                }
            });
        }
        /// <summary>
        /// Removes the whole request folder rather than single files. In local mode the delete is
        /// recursive and is skipped when the folder does not exist.
        /// </summary>
        public async Task RemoveAttachmentListFiles(int requestTypeCode, double requestCode)
        {
            if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
            {
                var workFlowFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var requestId = requestCode.ToString("0000000");
                AzureStorageManagement _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, workFlowFolder, requestId, requestTypeCode.ToString("000"));
                await _azureStorageManagement.DeleteFolder();
            }
            else
            {
                LocalStorageManagement _localStorageManagement = new LocalStorageManagement();
                var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment(requestCode, (RequestType)requestTypeCode);
                if (Directory.Exists(destinationPath))
                {
                    Directory.Delete(destinationPath, true);
                }
            }
        }
        #endregion

        #region IOwnedFile
        /// <summary>
        /// These three methods pass straight through to WfCommenRepo and add no checks of their
        /// own.
        /// </summary>
        public void AddRequestsFiles(List<RequestsFile> requestsFiles)
        {
            _unitOfWork.WfCommenRepo.AddRequestsFiles(requestsFiles);
        }

        public void RemoveOldRequestsFiles(double id, int requestTypeCode)
        {
            _unitOfWork.WfCommenRepo.RemoveOldRequestsFiles(id, requestTypeCode);
        }
        public List<RequestsFile> GetRequestsFiles(double id, int requestTypeCode)
        {
            return _unitOfWork.WfCommenRepo.GetRequestsFiles(id, requestTypeCode);
        }
        #endregion
    }
}
