/*
 * Moves a master request's attachments between base64 strings on the file DTOs and storage. Each
 * call reads the WFWorkedAzure config flag to choose between Azure storage and a local folder, and
 * the location is keyed by the seven-digit request code and the three-digit request type. Saving
 * decodes and writes files, then clears the acting user's temp copies; loading fills each DTO's
 * Filebase64 back from the same location; removal deletes the request's whole folder. The
 * notification part emails the mailing list, optionally redirected to one alternate address, and
 * for request types marked IsMobile renders a per-type Razor template and sends a Firebase push to
 * signatories that hold mobile tokens. IsInsideFolder checks each local file name so that it
 * resolves to a path strictly under its folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading.Tasks;
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow.Helper;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using Models.Workflow.MasterRequest.Dto;
using Newtonsoft.Json;
using RazorEngine.Templating;
using SharedKernel.Global;
using DALTATO.ExtensionMethods;
using LinqExtensions = DALTATO.ExtensionMethods.LinqExtensions;

namespace BLL.Workflow.AppServices
{
    /// <summary>
    /// MasterRequestsAppService
    /// </summary>
    public partial class MasterRequestsAppService : WFCommonRequestFunctions, IMasterRequestsAppService, ILogData
    {
        /// <summary>
        /// SaveAttachmentListFiles
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public async Task SaveAttachmentListFiles(WfMasterRequestDto model)
        {
            AzureStorageManagement _azureStorageManagement;
            // Nothing is uploaded, written or deleted when the file list is null or empty, so an
            // empty list never clears existing stored files.
            if (model.WfMasterRequestsFiles != null && model.WfMasterRequestsFiles.Any() && model.WfMasterRequestsFiles.Count() > 0)
            {
                var storageFolder = string.Empty;
                var FinalPath = string.Empty;

                // The flag goes through Convert.ToBoolean, so the stored value must be text such
                // as "True" or "False". A null value counts as false and selects local storage,
                // while any other text throws FormatException out of this method.
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    storageFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    // The request code is padded to seven digits, for example 42 becomes
                    // "0000042". A null code becomes 0, which gives "0000000".
                    FinalPath = model.MasterRequestCode.GetValueOrDefault().ToString("0000000");
                    // The request type is padded to three digits, for example 5 becomes "005".
                    // GetAttachmentAzureListFiles and RemoveAttachmentListFiles build the same
                    // four arguments, so they read and delete the location written here.
                    _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, storageFolder, FinalPath, model.RequestTypeCode.ToString("000"));
                    foreach (var p in model.WfMasterRequestsFiles)
                    {
                        // Entries without base64 content are skipped and left in Azure as they
                        // are. Unlike the local branch, this branch deletes no stored file that is
                        // missing from the list.
                        if (!string.IsNullOrEmpty(p.Filebase64))
                        {
                            // Invalid base64 throws FormatException and ends the method, leaving
                            // the files uploaded before it in place.
                            byte[] tbytes = Convert.FromBase64String(p.Filebase64);
                            // The stream is disposed only after the awaited upload completes,
                            // because the await sits inside the using block.
                            using (var ms = new MemoryStream(tbytes))
                            {
                                await _azureStorageManagement.UploadFile(p.FileName, ms);
                            }
                            // The temp copy is removed only after its upload returns, so a failed
                            // upload leaves the temp file for a retry.
                            DeleteFileFromTemp(p.FileName);
                        }

                    }
                }
                else
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    // A null request code maps to folder 0, the same default that the Azure branch
                    // formats as "0000000".
                    var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment(model.MasterRequestCode.GetValueOrDefault(), (RequestType)model.RequestTypeCode);
                    model.WfMasterRequestsFiles.ForEach(p =>
                    {
                        // File names that resolve outside destinationPath, for example
                        // "..\\x.pdf", are silently not written, as are entries with no base64
                        // content.
                        if (!string.IsNullOrEmpty(p.Filebase64) && IsInsideFolder(destinationPath, p.FileName))
                        {
                            _localStorageManagement.SaveFile(destinationPath, p.Filebase64, p.FileName);
                        }
                    });

                    // After writing, the folder is reconciled with the list. For example, if the
                    // disk holds a.pdf and b.pdf, and the list holds a.pdf without base64 and
                    // c.pdf with base64, then c.pdf is written, a.pdf is kept and b.pdf is
                    // deleted.
                    var fileEntries = new DirectoryInfo(destinationPath).GetFiles();
                    foreach (var file in fileEntries)
                    {
                        // The string == comparison is ordinal and case-sensitive, so a disk file
                        // "A.pdf" does not match a list entry "a.pdf" and is deleted.
                        if (!model.WfMasterRequestsFiles.Where(p => p.FileName == file.Name).Any())
                        {
                            file.Delete();
                        }
                        // Temp cleanup runs for every file found on disk, whether it was kept or
                        // just deleted, using the disk name. This also clears temp copies of
                        // listed files that carried no base64 content.
                        DeleteFileFromTemp(file.Name);
                    }
                }
            }
        }

        /// <summary>
        /// GetWorkFlowSourceFileAttachment
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        protected string GetWorkFlowSourceFileAttachment(string fileName)
        {
            var sourceFilePath = string.Empty;
            // The acting user's id is padded to seven digits, for example 15 becomes "0000015",
            // and names that user's private temp subfolder.
            var userId = Convert.ToString(ApplicationContext.ConnectionManager.ActionBy.ToString("0000000"));
            // TempArchiveFolder is joined to the id by plain concatenation, not Path.Combine, so
            // it must end with a separator. For example, "C:\\Temp\\" with id 15 gives
            // "C:\\Temp\\0000015\\report.pdf", while "C:\\Temp" gives
            // "C:\\Temp0000015\\report.pdf".
            sourceFilePath = Path.Combine(ApplicationContext.AppConfiguration.TempArchiveFolder + userId, fileName);
            return sourceFilePath;
        }

        /// <summary>
        /// DeleteFileFromTemp
        /// </summary>
        /// <param name="fileName"></param>
        private void DeleteFileFromTemp(string fileName)
        {
            var userId = Convert.ToString(ApplicationContext.ConnectionManager.ActionBy.ToString("0000000"));
            // The folder is built exactly as in GetWorkFlowSourceFileAttachment, so the
            // containment check and the deleted path refer to the same place.
            var tempFolder = ApplicationContext.AppConfiguration.TempArchiveFolder + userId;
            var sourceFilePath = GetWorkFlowSourceFileAttachment(fileName);
            // The file is deleted only when the name stays inside the user's temp folder and the
            // file exists, so a missing temp file is a silent no-op.
            if (IsInsideFolder(tempFolder, fileName) && File.Exists(sourceFilePath))
            {
                File.Delete(sourceFilePath);
            }
        }

        /// <summary>
        /// IsInsideFolder
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static bool IsInsideFolder(string folder, string fileName)
        {
            // A null or empty folder is treated as the current directory. The base path is
            // normalised to end in exactly one separator, so that "C:\\a" cannot match the sibling
            // "C:\\ab\\x".
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses "..", and Path.Combine returns a rooted fileName unchanged.
            // For example, folder "C:\\a" with "..\\ab\\x" gives "C:\\ab\\x", and with "D:\\x"
            // gives "D:\\x", and both fail the prefix test.
            var fullPath = Path.GetFullPath(Path.Combine(string.IsNullOrEmpty(folder) ? "." : folder, fileName));
            // The length test rejects names that resolve to the folder itself, such as "." or "".
            // The ordinal comparison is case-sensitive, so a path that differs only in letter case
            // counts as outside.
            return fullPath.StartsWith(basePath, StringComparison.Ordinal) && fullPath.Length > basePath.Length;
        }

        /// <summary>
        /// CheckGetAttachmentTomail
        /// </summary>
        /// <param name="requestDto"></param>
        /// <param name="attachments"></param>
        /// <param name="isAddMode"></param>
        /// <returns></returns>
        protected async Task<List<Attachment>> CheckGetAttachmentTomail(WfMasterRequestDto requestDto, List<Attachment> attachments, bool isAddMode = false)
        {
            var isFormal = false;
            // Only the IntroductionLetter request type produces mail attachments; every other type
            // goes to the else branch.
            if (requestDto.RequestTypeCode == (int)RequestType.IntroductionLetter)
            {
                isFormal = true;
            }
            // The list must be non-null and non-empty; otherwise, or for other request types, the
            // method returns null instead of the list it was given.
            if (isFormal && requestDto.WfMasterRequestsFiles != null && requestDto.WfMasterRequestsFiles.Any() && requestDto.WfMasterRequestsFiles.Count() > 0)
            {
                // In add mode, the base64 already on the DTOs is used as is. Otherwise
                // GetAttachmentListFiles first fills Filebase64 from storage, and any load failure
                // there is swallowed.
                if (!isAddMode)
                {
                    await GetAttachmentListFiles(requestDto);
                }
                requestDto.WfMasterRequestsFiles.ForEach(p =>
                {
                    // Entries whose content could not be loaded keep an empty Filebase64 and are
                    // left out of the mail, not sent as empty files.
                    if (!string.IsNullOrEmpty(p.Filebase64))
                    {
                        var bytes = Convert.FromBase64String(p.Filebase64);
                        // Each attachment wraps a new MemoryStream over the decoded bytes. The
                        // stream is not disposed here, so it stays readable until the Attachment
                        // itself is disposed.
                        var anAttachment = new Attachment(new MemoryStream(bytes), p.FileName);
                        // Attachments are appended to the caller's own list, so that list is
                        // changed in place and also returned.
                        attachments.Add(anAttachment);
                    }
                });
            }
            else
            {
                attachments = null;
            }
            return attachments;
        }

        /// <summary>
        /// GetAttachmentListFiles
        /// </summary>
        /// <param name="masterRequestDto"></param>
        /// <returns></returns>
        public async Task GetAttachmentListFiles(WfMasterRequestDto masterRequestDto)
        {
            // Any exception while loading, including a config conversion error or a storage
            // failure, is swallowed. The affected entries keep whatever Filebase64 they had
            // before.
            try
            {
                // A null or empty list leaves the DTO untouched.
                if (masterRequestDto.WfMasterRequestsFiles?.Any() == true)
                {
                    if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                    {
                        // The same WFWorkedAzure flag as in SaveAttachmentListFiles is read, so
                        // files are read from the backend they were written to.
                        await GetAttachmentAzureListFiles(masterRequestDto.WfMasterRequestsFiles, masterRequestDto.RequestTypeCode, masterRequestDto.MasterRequestCode);
                    }
                    else
                    {
                        GetAttachmentNotAzureListFiles(masterRequestDto, masterRequestDto.RequestTypeCode, masterRequestDto.MasterRequestCode);
                    }
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// GetAttachmentAzureListFiles
        /// </summary>
        /// <param name="wfMasterRequestsFile"></param>
        /// <param name="requestTypeCode"></param>
        /// <param name="MasterRequestCode"></param>
        /// <returns></returns>
        public async Task GetAttachmentAzureListFiles(List<WfMasterRequestsFileDto> wfMasterRequestsFile, int requestTypeCode, int? MasterRequestCode)
        {
            try
            {
                var storageFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                var FinalPath = MasterRequestCode.GetValueOrDefault().ToString("0000000");
                // The location is built exactly as in SaveAttachmentListFiles: WorkFlowFolder, the
                // seven-digit request code, and the three-digit type.
                var _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, storageFolder, FinalPath, requestTypeCode.ToString("000"));

                // Files are read one after another. The first failure, such as a missing blob,
                // ends the loop and is swallowed, so the later entries get no base64.
                foreach (var item in wfMasterRequestsFile)
                {
                    var fileBytes = await _azureStorageManagement.ReadFile(item.FileName);
                    // The whole byte array is encoded; for example, 3 bytes become 4 base64
                    // characters.
                    var fileBase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                    item.Filebase64 = fileBase64;
                }
            }
            catch (Exception e)
            { }
        }

        /// <summary>
        /// GetAttachmentNotAzureListFiles
        /// </summary>
        /// <param name="masterRequestDto"></param>
        /// <param name="requestTypeCode"></param>
        /// <param name="masterRequestCode"></param>
        private void GetAttachmentNotAzureListFiles(WfMasterRequestDto masterRequestDto, int requestTypeCode, int? masterRequestCode)
        {
            var _localStorageManagement = new LocalStorageManagement();
            var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment(masterRequestCode.GetValueOrDefault(), (RequestType)requestTypeCode);
            // Files that are missing on disk, or whose names resolve outside the folder, keep
            // their previous Filebase64. No exception is raised for them here.
            masterRequestDto.WfMasterRequestsFiles.ForEach(p =>
            {
                // The combined path is only used after IsInsideFolder confirms that the name stays
                // under destinationPath.
                var filepath = Path.Combine(destinationPath, p.FileName);
                if (IsInsideFolder(destinationPath, p.FileName) && File.Exists(filepath))
                {
                    var fileBytes = _localStorageManagement.ReadFile(filepath);
                    var fileBase64 = Convert.ToBase64String(fileBytes, 0, fileBytes.Length);
                    p.Filebase64 = fileBase64;
                }
            });
        }


        /// <summary>
        /// RemoveAttachmentListFiles
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task RemoveAttachmentListFiles(WfMasterRequest entity)
        {
            // Storage is removed only when the entity still lists at least one file record; a
            // request with no file records leaves its folder untouched.
            if (entity.WfMasterRequestsFiles?.Any() == true && entity.WfMasterRequestsFiles.Count() > 0)
            {
                if (Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure))))
                {
                    var storageFolder = ApplicationContext.AppConfiguration.WorkFlowFolder ?? "";
                    // The code is formatted the same seven-digit way as on save, so DeleteFolder
                    // targets the request's location.
                    var FinalPath = entity.MasterRequestCode.ToString("0000000");
                    var _azureStorageManagement = new AzureStorageManagement(AzureServicePlanEnum.Plan1, storageFolder, FinalPath, entity.RequestTypeCode.ToString("000"));
                    // The whole folder for this request code and type is removed, not the listed
                    // files one by one.
                    await _azureStorageManagement.DeleteFolder();
                }
                else
                {
                    var _localStorageManagement = new LocalStorageManagement();
                    var destinationPath = _localStorageManagement.GetWorkFlowPathAttachment(entity.MasterRequestCode, (RequestType)entity.RequestTypeCode);
                    // The existence check turns a missing folder into a no-op instead of a
                    // DirectoryNotFoundException.
                    if (Directory.Exists(destinationPath))
                    {
                        // The recursive flag also removes any subfolders and files that are not in
                        // the entity's list.
                        Directory.Delete(destinationPath, true);
                    }
                }
            }
        }


        /// <summary>
		/// CheckToSendEmail
		/// </summary>
		/// <param name="requestTypeCode"></param>
		public bool CheckToSendEmail(int requestTypeCode)
        {
            // This is a pure lookup: the listed request types return true, and any other code,
            // including values outside the enum, returns false. No configuration is consulted.
            switch (requestTypeCode)
            {
                case (int)RequestType.ChangeEmailPassword:
                case (int)RequestType.ComplaintAndSuggestion:
                case (int)RequestType.Bonus:
                case (int)RequestType.General:
                case (int)RequestType.CandidateForJob:
                case (int)RequestType.NewsPublishing:
                case (int)RequestType.Clearance:
                case (int)RequestType.TransferType:
                case (int)RequestType.AddPost:
                case (int)RequestType.CancelPost:
                case (int)RequestType.OffBoarding:
                case (int)RequestType.OnBoarding:
                case (int)RequestType.MedicalInsurance:
                case (int)RequestType.PrintBusinessCard:
                case (int)RequestType.ChangeEmployeeData:
                case (int)RequestType.Maintenance:
                case (int)RequestType.VehicleRequest:
                case (int)RequestType.IntroductionLetter:
                case (int)RequestType.MedicalInquiry:
                case (int)RequestType.Residence:
                case (int)RequestType.MedicalInsuranceCancel:
                case (int)RequestType.NewJob:
                case (int)RequestType.BackToWork:
                case (int)RequestType.TransferRequestForFinancialPayment:
                case (int)RequestType.FinancialPayment:
                case (int)RequestType.TargetRequest:
                    {
                        return true;
                    }
                default:
                    return false;
            }
        }


        /// <summary>
        /// CheckAndSendEmail
        /// </summary>
        /// <param name="masterRequest"></param>
        /// <param name="lstMailAddresses"></param>
        /// <param name="actionBy"></param>
        /// <param name="templateStatus"></param>
        /// <param name="attachments"></param>
        public void checkAndSendEmail(WfMasterRequestDto masterRequest, List<EmployeeDto> lstMailAddresses, int actionBy, byte templateStatus = (byte)NotificationTypes.New, List<Attachment> attachments = null)
        {
            // IsSendMail gates only the email. The Firebase push below runs regardless of this
            // flag.
            if (SendMailData.IsSendMail)
            {
                // When IsGeneralPassword is set, every recipient's EMail is overwritten with one
                // configured alternate address. This changes the caller's EmployeeDto objects, and
                // the same list later becomes the push MailingList.
                if (SendMailData.IsGeneralPassword)
                {
                    var alternateReceiveEmail = Convert.ToString(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.AlternateReceiveEmail)));
                    lstMailAddresses.ForEach(x => x.EMail = alternateReceiveEmail);
                }
                // SendEmail applies a second gate, the request type's SendEmailNotification flag,
                // so mail goes out only when both flags allow it.
                SendEmail(masterRequest, lstMailAddresses, actionBy, SendMailData.IsSendMail, templateStatus, attachments);
            }

            //send firebase notification
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(masterRequest.RequestTypeCode);
            // Push notifications are sent only for request types whose stored configuration has
            // IsMobile set.
            if (requestType.IsMobile)
            {
                var track = _unitOfWork.TrackRepo.GetById(masterRequest.TrackCode);

                // When the track is ordered, WhereIf narrows the signatures to StepNumber.First;
                // otherwise all signatories are included. Distinct collapses users who hold
                // several signatures.
                var userKeys = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(masterRequest.MasterRequestCode.GetValueOrDefault())
                                                            .WhereIf(track.IsOrdered, p => p.StepNumber == (int)StepNumber.First)
                                                            .Select(x => x.UserCode)
                                                            .Distinct()
                                                            .ToList();
                // The first-sign signature id is carried in the push data payload so that the
                // receiver can identify which signature the notification refers to.
                var signatureId = _unitOfWork.MasterRequestRepo.GetSignatureIdForNotificationFirstSign(masterRequest.MasterRequestCode.GetValueOrDefault());

                var firebaseNotificationCommenDto = new FirebaseNotificationCommenDto()
                {
                    UserIdz = userKeys,
                    RequestType = masterRequest.RequestTypeCode,
                    MailingList = lstMailAddresses,
                    TemplateStatus = templateStatus,
                    CurrentEmployeeDto = GetEmployeeNameByUserId(actionBy),
                    FirebaseRequestDataDto = new FirebaseRequestDataDto()
                    {
                        RequestId = masterRequest.MasterRequestCode.GetValueOrDefault(),
                        SignatureId = signatureId,
                        RequestType = masterRequest.RequestTypeCode,
                        RequestStatus = (byte)RequestStatus.InProgress
                    },
                };

                // Only users returned by GetUsersFromMobileToken are kept, and they are
                // de-duplicated again. For example, signatories 3, 7 and 9, of whom only 7 has a
                // token, leave just [7].
                firebaseNotificationCommenDto.UserIdz = _unitOfWork.SecurityUserRepo.GetUsersFromMobileToken(firebaseNotificationCommenDto.UserIdz).Distinct().ToList();

                // When no recipient has a token, neither the template nor the push is produced, so
                // the per-type repository lookups are skipped.
                if (firebaseNotificationCommenDto.UserIdz.Count != 0)
                {
                    // The template is built after the user list is filtered, and it receives the
                    // whole DTO, including TemplateStatus and MailingList, to select and fill the
                    // text.
                    firebaseNotificationCommenDto.MobileNotificationTemplate = GetNotificationTemplate(masterRequest, firebaseNotificationCommenDto);
                    SendFirebaseNotification(firebaseNotificationCommenDto);
                }
            }
        }


        /// <summary>
		/// SendEmail
		/// </summary>
		/// <param name="model"></param>
		/// <param name="toMailingList"></param>
		/// <param name="actionBy"></param>
		/// <param name="isSendMail"></param>
		/// <param name="templateStatus"></param>
		/// <param name="attachments"></param>
		protected void SendEmail(WfMasterRequestDto model, List<EmployeeDto> toMailingList, int actionBy, bool isSendMail, byte templateStatus = (byte)NotificationTypes.New, List<Attachment> attachments = null)
        {
            var requestType = _unitOfWork.WfCommenRepo.GetRequestType(model.RequestTypeCode);
            // Email is built only when the request type's SendEmailNotification flag is set.
            if (requestType.SendEmailNotification)
            {
                var actionEmployeeName = GetEmployeeNameByUserId(actionBy);
                // The acting employee's name feeds the template together with templateStatus,
                // which selects the template variant.
                var emailTemplateResult = GetEmailTemplate(model, templateStatus, actionEmployeeName, toMailingList);

                // Attachments may be null, which is what CheckGetAttachmentTomail returns for
                // request types other than IntroductionLetter. The request code defaults to 0 when
                // null.
                ExtentionMethods.SendMailWithEmbeddedImagesAsync((RequestType)model.RequestTypeCode, model.TrackCode, toMailingList, null, attachments, emailTemplateResult.Subject, emailTemplateResult.Body, model.MasterRequestCode.GetValueOrDefault(), actionBy, isSendMail);
            }
        }


        /// <summary>
        /// GetNotificationTemplate
        /// </summary>
        /// <param name="masterRequest"></param>
        /// <param name="firebaseNotificationCommenDto"></param>
        /// <returns></returns>
        public MobileNotificationTemplateDto GetNotificationTemplate(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            MobileNotificationTemplateDto templateResult;
            // Each listed request type has its own builder, which reloads that request's data and
            // renders its template.
            switch (masterRequest.RequestTypeCode)
            {
                case (int)RequestType.Bonus:
                    templateResult = GetMobileNotificationForBonusRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.ChangeEmployeeData:
                    templateResult = GetMobileNotificationForChangeEmployeeDataRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.IntroductionLetter:
                    templateResult = GetMobileNotificationForIntroductionletterRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.General:
                    templateResult = GetMobileNotificationForGeneralRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.PrintBusinessCard:
                    templateResult = GetMobileNotificationForPrintBusinessCardRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.Maintenance:
                    templateResult = GetMobileNotificationForMaintenanceRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.VehicleRequest:
                    templateResult = GetMobileNotificationForVehicleRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.MedicalInquiry:
                    templateResult = GetMobileNotificationForMedicalInquiryRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.Residence:
                    templateResult = GetMobileNotificationForResidenceRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.MedicalInsurance:
                    templateResult = GetMobileNotificationForMedicalInsuranceRegisterRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.MedicalInsuranceCancel:
                    templateResult = GetMobileNotificationForMedicalInsuranceCancelRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.TransferType:
                    templateResult = GetMobileNotificationForTransferRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.FinancialPayment:
                    templateResult = GetMobileNotificationForFinancialPaymentRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.TransferRequestForFinancialPayment:
                    templateResult = GetMobileNotificationForFinancialPaymentHrRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.BackToWork:
                    templateResult = GetMobileNotificationForBackToWorkRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.NewJob:
                    templateResult = GetMobileNotificationForNewJobRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                case (int)RequestType.TargetRequest:
                    templateResult = GetMobileNotificationForTargetRequest(masterRequest, firebaseNotificationCommenDto);
                    break;
                default:
                    // Unlisted types, such as ChangeEmailPassword, which CheckToSendEmail accepts,
                    // get an empty template that is still passed to SendFirebaseNotification.
                    templateResult = new MobileNotificationTemplateDto();
                    break;
            }

            return templateResult;
        }

        /// <summary>
        /// GetMobileNotificationForFinancialPaymentHrRequest
        /// </summary>
        /// <param name="masterRequest"></param>
        /// <param name="firebaseNotificationCommenDto"></param>
        /// <returns></returns>
        private MobileNotificationTemplateDto GetMobileNotificationForFinancialPaymentHrRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // The request is reloaded from the repository by code and mapped to a DTO, so the
            // template uses stored values rather than the fields on the passed masterRequest.
            var financialPaymentHrDto = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.FinancialPaymentHrRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // When MainType is above zero, the HR navigation is taken from the parent request and
            // the parent link is cleared. The HirarchyCode used below is then the parent's;
            // otherwise the request's own navigation is used.
            if (financialPaymentHrDto != null && financialPaymentHrDto.MainType > 0)
            {
                financialPaymentHrDto.FinancialPaymentHrRequestNavigations = financialPaymentHrDto.ParentRequestNavigation.FinancialPaymentHrRequestNavigations;
                financialPaymentHrDto.ParentRequestNavigation = null;
            }

            // The creator's employee type is resolved using the Bonus request type code, and
            // GetEmployeeByUserType then returns the employee record for that type and user.
            var EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.Bonus, financialPaymentHrDto.CreatedBy);
            var employee = GetEmployeeByUserType(EmployeeType, (int)RequestType.Bonus, financialPaymentHrDto.CreatedBy);

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);

            // The link is built from the request type navigation and the request code, and is
            // placed into the template model as SignatureLink.
            var signatureLink = GetSignatureLink(financialPaymentHrDto.RequestTypeCodeNavigation, financialPaymentHrDto.MasterRequestCode.GetValueOrDefault());

            NotificationTemplateCodes templateCode;
            // Approved maps to Accept, NeedToModify to NeedToModifyByYou, and Rejected to Refuse.
            // Any other status, including New, uses the Sending template.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case (byte)NotificationTypes.Approved:
                    templateCode = NotificationTemplateCodes.FinancialPaymentHrAccept;
                    break;
                case (byte)NotificationTypes.NeedToModify:
                    templateCode = NotificationTemplateCodes.FinancialRequestHrNeedToModifyByYou;
                    break;
                case (byte)NotificationTypes.Rejected:
                    templateCode = NotificationTemplateCodes.FinancialPaymentHrRefuse;
                    break;
                default:
                    templateCode = NotificationTemplateCodes.FinancialPaymentHrSending;
                    break;
            }

            // The receiver names are read from the mailing list. An IsGeneralPassword redirect
            // changes only the EMail values, so these names are unaffected.
            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string receiverUserNameAr, out string receiverUserNameEn);

            // The stored template is selected by both the template code and the request type, then
            // mapped into the returned DTO.
            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)templateCode, financialPaymentHrDto.RequestTypeCode);

            var templateResult = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);

            // The configured hierarchy level decides whether HirarchyCode is read as a division,
            // section or department code. A value matching none of the three leaves both hierarchy
            // names unset in the template model.
            var hierarchyType = Convert.ToInt32(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFHirarchyTypeRealated)));

            var financialRequestsBasicDataDto = new FinancialPaymentHrRequestFields();
            if (hierarchyType == (int)HirarchyType.Division)
            {
                var divisionnDto = _unitOfWork.WfCommenRepo.GetDivision(financialPaymentHrDto.FinancialPaymentHrRequestNavigations.HirarchyCode);
                financialRequestsBasicDataDto.HirarchyName = divisionnDto.Name;
                financialRequestsBasicDataDto.HirarchyNameAr = divisionnDto.ArabicName;
            }
            if (hierarchyType == (int)HirarchyType.Section)
            {
                var sectionDto = _unitOfWork.WfCommenRepo.GetSectionByCode(financialPaymentHrDto.FinancialPaymentHrRequestNavigations.HirarchyCode);
                financialRequestsBasicDataDto.HirarchyName = sectionDto.Name;
                financialRequestsBasicDataDto.HirarchyNameAr = sectionDto.ArabicName;
            }
            if (hierarchyType == (int)HirarchyType.Department)
            {
                var departmentDto = _unitOfWork.WfCommenRepo.GetDepartmentByCode(financialPaymentHrDto.FinancialPaymentHrRequestNavigations.HirarchyCode);
                financialRequestsBasicDataDto.HirarchyName = departmentDto.Name;
                financialRequestsBasicDataDto.HirarchyNameAr = departmentDto.ArabicName;
            }

            // The signatory is the acting employee resolved in checkAndSendEmail; when that lookup
            // returned null, both signatory names become empty strings.
            financialRequestsBasicDataDto.SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name;
            financialRequestsBasicDataDto.SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name;
            financialRequestsBasicDataDto.ReceiverUserNameAr = receiverUserNameAr;
            financialRequestsBasicDataDto.ReceiverUserNameEn = receiverUserNameEn;
            financialRequestsBasicDataDto.SignatureLink = signatureLink;

            // The English and Arabic bodies are rendered separately with the same model, so
            // placeholders in either template refer to FinancialPaymentHrRequestFields properties.
            templateResult.Body = ExtentionMethods.RazorParse(templateResult.Body, financialRequestsBasicDataDto);
            templateResult.Arabic_Body = ExtentionMethods.RazorParse(templateResult.Arabic_Body, financialRequestsBasicDataDto);

            return templateResult;
        }

        /// <summary>
        /// GetMobileNotificationForFinancialPaymentRequest
        /// </summary>
        /// <param name="masterRequest"></param>
        /// <param name="firebaseNotificationCommenDto"></param>
        /// <returns></returns>
        private MobileNotificationTemplateDto GetMobileNotificationForFinancialPaymentRequest(WfMasterRequestDto masterRequest, FirebaseNotificationCommenDto firebaseNotificationCommenDto)
        {
            // As in the HR variant, the request is reloaded by code from its own repository, so
            // stored values drive the template.
            var financialPaymentDto = _mapper.Map<WfMasterRequest, WfMasterRequestDto>(_unitOfWork.FinancialPaymentRequestRepo.GetById(masterRequest.MasterRequestCode.GetValueOrDefault()));

            // A request with MainType above zero takes its payment navigation from the parent
            // request, and the parent link is then cleared.
            if (financialPaymentDto != null && financialPaymentDto.MainType > 0)
            {
                financialPaymentDto.FinancialPaymentRequestNavigations = financialPaymentDto.ParentRequestNavigation.FinancialPaymentRequestNavigations;
                financialPaymentDto.ParentRequestNavigation = null;
            }

            // The creator's employee record is resolved with the Bonus type code, the same way as
            // in the HR variant, and supplies the name, department and section below.
            var EmployeeType = _unitOfWork.EmployeeRepo.GetEmployeeType(0, (int)RequestType.Bonus, financialPaymentDto.CreatedBy);
            var employee = GetEmployeeByUserType(EmployeeType, (int)RequestType.Bonus, financialPaymentDto.CreatedBy);

            var employeeInfo = _unitOfWork.EmployeeRepo.GetEmployeeInfo(employee.EmployeeCode, ApplicationContext.AppConfiguration.CurrentLanguage);
            var signatureLink = GetSignatureLink(financialPaymentDto.RequestTypeCodeNavigation, financialPaymentDto.MasterRequestCode.GetValueOrDefault());

            NotificationTemplateCodes templateCode;
            // The mapping matches the HR variant but uses the non-HR template codes; any status
            // other than Approved, NeedToModify or Rejected sends the FinancialPaymentSending
            // template.
            switch (firebaseNotificationCommenDto.TemplateStatus)
            {
                case (byte)NotificationTypes.Approved:
                    templateCode = NotificationTemplateCodes.FinancialPaymentAccept;
                    break;
                case (byte)NotificationTypes.NeedToModify:
                    templateCode = NotificationTemplateCodes.FinancialRequestNeedToModifyByYou;
                    break;

                case (byte)NotificationTypes.Rejected:
                    templateCode = NotificationTemplateCodes.FinancialPaymentRefuse;
                    break;

                default:
                    templateCode = NotificationTemplateCodes.FinancialPaymentSending;
                    break;
            }

            GetReceiverUser(firebaseNotificationCommenDto.MailingList, out string receiverUserNameAr, out string receiverUserNameEn);

            var mobileNotificationTemplate = _unitOfWork.WfCommenRepo.GetTemplateByNotificationTypeForRequest((int)templateCode, financialPaymentDto.RequestTypeCode);

            var templateResult = _mapper.Map<MobileNotificationTemplateDto>(mobileNotificationTemplate);

            // Unlike the HR variant, this model carries the creator's own names and organisation
            // from employeeInfo instead of names looked up through the configured hierarchy level.
            var financialRequestsBasicDataDto = new FinancialPaymentRequestFields();
            financialRequestsBasicDataDto.EmployeeName = employeeInfo.English_Name;
            financialRequestsBasicDataDto.EmployeeNameAr = employeeInfo.Arabic_Name;
            financialRequestsBasicDataDto.DepartmentName = employeeInfo.DepartmentName;
            financialRequestsBasicDataDto.DepartmentNameAr = employeeInfo.DepartmentNameAr;
            financialRequestsBasicDataDto.SectionName = employeeInfo.SectionName;
            financialRequestsBasicDataDto.SectionNameAr = employeeInfo.SectionNameAr;
            financialRequestsBasicDataDto.SignatoryName = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.English_Name;
            financialRequestsBasicDataDto.SignatoryNameAr = firebaseNotificationCommenDto.CurrentEmployeeDto == null ? string.Empty : firebaseNotificationCommenDto.CurrentEmployeeDto.Arabic_Name;
            financialRequestsBasicDataDto.ReceiverUserNameAr = receiverUserNameAr;
            financialRequestsBasicDataDto.ReceiverUserNameEn = receiverUserNameEn;
            financialRequestsBasicDataDto.SignatureLink = signatureLink;

            // Both language bodies are rendered with the same FinancialPaymentRequestFields model,
            // and the rendered text replaces the raw templates on the returned DTO.
            templateResult.Body = ExtentionMethods.RazorParse(templateResult.Body, financialRequestsBasicDataDto);
            templateResult.Arabic_Body = ExtentionMethods.RazorParse(templateResult.Arabic_Body, financialRequestsBasicDataDto);

            return templateResult;
        }
    }
}
