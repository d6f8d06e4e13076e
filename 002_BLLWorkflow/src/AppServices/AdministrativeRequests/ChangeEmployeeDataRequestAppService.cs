/*
 * Serves change-employee-data requests on top of MasterRequestsAppService: listing, reading,
 * saving and removing them, plus reading the employee's current values. Each request holds a list
 * of change items; each item pairs an employee data type with an old and a new value. Reads go
 * through ChangeEmployeeDataRequestRepo, and AutoMapper maps the results to WfMasterRequestDto.
 * Rows with MainType above zero take their change items from the parent request. Single reads also
 * load the attached file when one is named. Writes let the base class build the whole entity, then
 * pass it to the repository and commit once. GetEmployeeOldData queries the employee tables
 * directly with Dapper, selecting the columns listed by the data types.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using System.Data.SqlClient;
using Models.Workflow;
using Models.Workflow.Resource;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.FinancialRequests.Dto;
using Dapper;
using DALTATO.Exceptions;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading.Tasks;

namespace BLL.Workflow.AppServices.AdministrativeRequests
{
    public class ChangeEmployeeDataRequestAppService : MasterRequestsAppService, IChangeEmployeeDataRequestAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public ChangeEmployeeDataRequestAppService(IUnitOfWork unitOfWork, IMapper mapper) : base(unitOfWork, mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search)
        {
            // Forcing the request type limits the shared search to employee-data requests and
            // changes the caller's search object.
            search.SrchRequestType = (int)RequestType.EmployeeDataRequest;
            var requestSearchModel = _mapper.Map<RequestSearchModel>(search);
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetAll(requestSearchModel);
            // An empty page is raised as NotExistException rather than returned as an empty
            // result.
            if (result.Count==0)
            {
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            }
            var mappingResData = _mapper.Map<PagingResult<WfMasterRequestDto>>(result);

            UpdateSearchCancelRequestBusiness(search, mappingResData);

            return mappingResData;
        }

        /// <summary>
        /// The branch is chosen once for the whole page by SrchMainType, not per row. Above zero,
        /// every row takes its change items from its parent and the parent link is cleared.
        /// Otherwise, every row gets HaveAnyApproval (true when any signature is Approved or
        /// rejected), TrackCanceledExist, and IsEdit when the searching user created it.
        /// </summary>
        private void UpdateSearchCancelRequestBusiness(RequestSearchDto search, PagingResult<WfMasterRequestDto> pagingResult)
        {
            if (search.SrchMainType > 0 && pagingResult != null && pagingResult.Items != null)
            {                
                    pagingResult.Items.ForEach(p =>
                    {
                        p.ChangeEmployeeDataRequest = p.ParentRequestNavigation.ChangeEmployeeDataRequest;
                        p.ParentRequestNavigation = null;
                    });
            }
            else
            {
                pagingResult.Items.ForEach(p =>
                {
                    // Each row here costs two extra repository calls, one for signatures and one
                    // for cancel tracking.
                    p.HaveAnyApproval = _unitOfWork.MasterRequestRepo.GetMasterRequestsSignatures(p.MasterRequestCode.GetValueOrDefault()).Any(s => s.Approved == (int)RequestStatus.Approved || s.Approved == (int)RequestStatus.rejected);
                    p.TrackCanceledExist = _unitOfWork.MasterRequestRepo.TrackCanceledExist(p.MasterRequestCode.GetValueOrDefault());
                    if (p.CreatedBy == search.SrchUserId)
                    {
                        p.IsEdit = true;
                    }
                });
            }
        }

        public async Task<WfMasterRequestDto> GetDetails(int id)
        {
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetDetails(id);
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Position, section and department are looked up from the employee's codes before
            // mapping. A missing lookup gives a null name in the result through ?..
            var position = _unitOfWork.WfCommenRepo.GetPositionByCode(result.EmployeeCodeNavigation.PositionCode);
            var section = _unitOfWork.WfCommenRepo.GetSection(result.EmployeeCodeNavigation.SectionCode);
            var department = _unitOfWork.WfCommenRepo.GetDepartmentByCode(result.EmployeeCodeNavigation.DepartmentCode);
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                // The WFWorkedAzure config value is parsed as a boolean and passed to
                // GetAttachment. The attachment is fetched only when the mapped request names a
                // file.
                var containerIsAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, containerIsAzure);
            }
            if (masterRequestDto != null)
            {
                // A child request (MainType above zero) shows its parent's change items, and the
                // parent link is dropped so the parent graph does not reach the caller.
                if (masterRequestDto.MainType > 0)
                {
                    masterRequestDto.ChangeEmployeeDataRequest = masterRequestDto.ParentRequestNavigation.ChangeEmployeeDataRequest;
                    masterRequestDto.ParentRequestNavigation = null;
                }

            }
            // Builds a new DTO field by field, so only the listed fields and a flat copy of each
            // change item reach the caller. Names are Arabic only when the current language is
            // Arabic; any other language gets the default Name. UserPendingName is empty unless
            // DepartmentApproval is open. When it is open, the name comes from the first signature
            // whose Turn equals AllreadyExist and whose Approved is open, or null if there is
            // none.
            return new WfMasterRequestDto()
            {
                EmployeeName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.EmployeeCodeNavigation.Arabic_Name : masterRequestDto.EmployeeCodeNavigation.Name,
                PositionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? position?.ArabicName : position?.Name,
                SectionName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? section?.ArabicName : section?.Name,
                DepartmentName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? department?.ArabicName : department?.Name,
                HaveAnyApproval = masterRequestDto.WfMasterRequestsSignatures.Any(s => s.Approved == (int)RequestStatus.Approved || s.Approved == (int)RequestStatus.rejected),
                DepartmentApprovalName = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.WfRequestStatus.RequestStatusName : masterRequestDto.WfRequestStatus.RequestStatusNameEn,
                EmployeeCode = masterRequestDto.EmployeeCode,
                UserPendingName = masterRequestDto.DepartmentApproval != (int)RequestStatus.open ? string.Empty : masterRequestDto.WfMasterRequestsSignatures.Where(w => w.Turn == (int)RequestStatus.AllreadyExist && w.Approved == (int)RequestStatus.open).Select(m => ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? m.UserCodeNavigation.EmployeeCodeNavigation.Arabic_Name : m.UserCodeNavigation.EmployeeCodeNavigation.Name).FirstOrDefault(),
                RequestDate = masterRequestDto.RequestDate,
                RequestDateHijri = masterRequestDto.RequestDateHijri,
                MasterRequestCode = masterRequestDto.MasterRequestCode,
                TrackCode = masterRequestDto.TrackCode,
                CreationDate = masterRequestDto.CreationDate,
                CreationDateHijri = masterRequestDto.CreationDateHijri,
                Notes = masterRequestDto.Notes,
                DepartmentApproval = masterRequestDto.DepartmentApproval,
                Canceled = masterRequestDto.Canceled.GetValueOrDefault(),
                MainType = masterRequestDto.MainType,
                CreatedByUser = ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic ? masterRequestDto.CreatedByNavigation.Arabic_Name : masterRequestDto.CreatedByNavigation.Name,
                CreatedBy= masterRequestDto.CreatedBy,
                FileName = masterRequestDto.FileName,
                Filebase64 = masterRequestDto.Filebase64,
                ChangeEmployeeDataRequest = masterRequestDto.ChangeEmployeeDataRequest.Select(x=>new ChangeEmployeeDataRequestDto()
                {
                    ChangeEmployeeDataCode = x.ChangeEmployeeDataCode,
                    EmployeeDataTypeCode =x.EmployeeDataTypeCode,
                    MasterRequestCode = x.MasterRequestCode,
                    NewValue=x.NewValue,
                    OldValue = x.OldValue
                }).ToList()

            };
        }

        /// <summary>
        /// Returns the mapped request itself, with its attachment loaded and parent change items
        /// applied, rather than a rebuilt copy.
        /// </summary>
        public async Task<WfMasterRequestDto> GetById(int id)
        {
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetById(id);
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            if (!string.IsNullOrEmpty(masterRequestDto.FileName))
            {
                var containerIsAzure = Convert.ToBoolean(_unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.WFWorkedAzure)));
                await GetAttachment(masterRequestDto, containerIsAzure);
            }

            if (masterRequestDto != null)
            {
                if (masterRequestDto.MainType > 0)
                {
                    masterRequestDto.ChangeEmployeeDataRequest = masterRequestDto.ParentRequestNavigation.ChangeEmployeeDataRequest;
                    masterRequestDto.ParentRequestNavigation = null;
                }
            }
            return masterRequestDto;
        }

        /// <summary>
        /// Missing Hijri creation and request dates are filled on the DTO itself before Add or
        /// Edit. A supplied Hijri text is kept.
        /// </summary>
        public async Task SaveChangeEmployeeDataRequest(WfMasterRequestDto masterRequest, long id = 0)
        {
            _unitOfWork.LogData = LogData;
            try
            {
                if (string.IsNullOrEmpty(masterRequest.CreationDateHijri)) { masterRequest.CreationDateHijri = BLL.Workflow.Helper.DateUtilities.ConvertDateToHijri(masterRequest.CreationDate); }
                // A null RequestDate is converted as the default DateTime value.
                if (string.IsNullOrEmpty(masterRequest.RequestDateHijri)) { masterRequest.RequestDateHijri = BLL.Workflow.Helper.DateUtilities.ConvertDateToHijri(masterRequest.RequestDate.GetValueOrDefault()); }
                bool isEdit = masterRequest.MasterRequestCode.HasValue;
                List<EmployeeDto> lstMailAddresses = new List<EmployeeDto>();

                if (!isEdit)
                {
                    Add(masterRequest,out lstMailAddresses);
                }
                else
                {
                    Edit(masterRequest, out lstMailAddresses);
                }
                // The attachment is saved after Add or Edit has committed. By then a new request's
                // MasterRequestCode has been set on the DTO.
                await SaveAttachment(masterRequest);
                // Mail is attributed to the modifier on edit, or 0 if none is set, and to the
                // creator on add.
                int actionBy = isEdit ? masterRequest.ModifiedBy.GetValueOrDefault() : masterRequest.CreatedBy;
                checkAndSendEmail(masterRequest, lstMailAddresses, actionBy, (int)RequestStatus.ActionDone);
            }
            catch (Exception exc)
            {
                // Every failure reaches the caller as a CustomException that carries only the
                // original message.
                throw new CustomException(exc.Message.ToString());
            }
        }

        /// <summary>
        /// Hides the base Add. It passes true as the extra base argument and adds the whole master
        /// entity through ChangeEmployeeDataRequestRepo, then writes the new key back to the model.
        /// </summary>
        public new int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var entity = base.Add(model, out lstMailAddresses,true);
            _unitOfWork.ChangeEmployeeDataRequestRepo.Add(entity);
            var result = _unitOfWork.Commit();
            model.MasterRequestCode = entity.MasterRequestCode;
            return result;
        }

        /// <summary>
        /// Hides the base Edit in the same way and commits the edited master entity. The key is not
        /// written back because the model already holds it.
        /// </summary>
        public new int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses)
        {
            var entity = base.Edit(model, out lstMailAddresses, true);
            _unitOfWork.ChangeEmployeeDataRequestRepo.Edit(entity);
            var result = _unitOfWork.Commit();
            return result;
        }

        
        /// <summary>
        /// Reads through the repository's GetWithOutSigById query and applies the same parent
        /// handling as GetById, but loads no attachment.
        /// </summary>
        public WfMasterRequestDto GetWithOutSigById(int id)
        {
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetWithOutSigById(id);
            if (result == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            var masterRequestDto = _mapper.Map<WfMasterRequestDto>(result);
            if (masterRequestDto != null)
            {
                if (masterRequestDto.MainType > 0)
                {
                    masterRequestDto.ChangeEmployeeDataRequest = masterRequestDto.ParentRequestNavigation.ChangeEmployeeDataRequest;
                    masterRequestDto.ParentRequestNavigation = null;
                }
            }
            return masterRequestDto;
        }

        public async Task<int> Remove(int id, int actionBy)
        {
            _unitOfWork.LogData = LogData;
            var entity =  _unitOfWork.ChangeEmployeeDataRequestRepo.GetById(id);
            if (entity == null)
                throw new NotExistException(ValidationMessageRes.MsgRequestNotExist);
            // Only a top-level request (MainType 0) removes its own entity rows through this
            // repository; a child request gets only the base removal.
            if (entity.MainType == 0)
                _unitOfWork.ChangeEmployeeDataRequestRepo.Remove(entity);
            await base.Remove(entity, actionBy);
            var result = _unitOfWork.Commit();
            // Attachment files are deleted only after the commit reports saved rows.
            if (result > 0)
            {
                await RemoveAttachmentListFiles(entity);
                await RemoveAttachment(entity);
            } 
            return result;
        }

        /// <summary>
        /// Lists the employee data types a change item can refer to. Each type carries the
        /// ColumnName that GetEmployeeOldData selects.
        /// </summary>
        public List<EmployeeDataTypeDto> GetEmployeeDataType()
        {
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetEmployeeDataType();
            return _mapper.Map<List<EmployeeDataTypeDto>>(result);
        }

        /// <summary>
        /// Reads the employee's current values for every configured data type in one query. Each
        /// type's ColumnName becomes a selected column that Dapper maps onto EmployeeDto by name.
        /// </summary>
        public EmployeeDto GetEmployeeOldData(int employeeCode)
        {
            var result = _unitOfWork.ChangeEmployeeDataRequestRepo.GetEmployeeDataType();
            var employeeDataTypeDto = _mapper.Map<List<EmployeeDataTypeDto>>(result);
            EmployeeDto employees = new EmployeeDto();
            StringBuilder query = new StringBuilder();
            var columns = employeeDataTypeDto.Select(p => p.ColumnName).ToList();
            // For data types with column names ColA and ColB, the query becomes "select ColA,ColB"
            // from the two joined employee tables, filtered by @employeeCode.
            string columnsToBeSelected = string.Join(",", columns.Select(n => n.ToString()).ToArray());
            query.AppendLine("select " + columnsToBeSelected);
            query.AppendLine("from Employees inner join EmployeesExtend on Employees.EmployeeCode=EmployeesExtend.EmployeeExtendCode ");
            query.AppendLine("where EmployeeCode=@employeeCode");
            // Opens a connection to BranchConnectionString for this single query, and the using
            // block closes it whether the query succeeds or fails.
            using (IDbConnection conn = new SqlConnection(ApplicationContext.ConnectionManager.BranchConnectionString))
            {
                try
                {
                    // No matching employee gives null. Any query error is raised to the
                    // caller as a CustomException.
                    employees = conn.Query<EmployeeDto>(query.ToString(), (new { employeeCode })).FirstOrDefault();
                    return employees;
                }
                catch (Exception ex)
                {
                    throw new CustomException(ex.Message.ToString());
                }
            }

        }
    }
}
