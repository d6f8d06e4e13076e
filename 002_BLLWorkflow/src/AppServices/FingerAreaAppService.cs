/*
 * Records a GPS check-point log for an employee. It first ties the calling user to one mobile
 * device, then tests the submitted longitude and latitude against each finger area polygon. A
 * config parameter can limit the test to the areas assigned to the employee. The log is stored
 * with the code of the first area that contains the point, and that area is returned without its
 * points; a position outside every area is still stored before an exception is raised. Other
 * methods map repository reads to DTOs or edit an existing log after validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using DALTATO.Exceptions;
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.Resource;
using SharedKernel.Global;

namespace BLL.Workflow.AppServices
{
    public class FingerAreaAppService : IFingerAreaAppService
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public LogData LogData { get; set; }

        public FingerAreaAppService(IUnitOfWork unitOfWork, IMapper mapper)
        {
            _unitOfWork = unitOfWork;
            _mapper = mapper;
        }

        public FingerAreaDto AddFingerAreaCheckPointLog(FingerAreaCheckPointLogDto dto, int actionBy)
        {
            // The device check runs first, so a device mismatch throws before any log is written;
            // for a user with no registered device it also saves the device here.
            CheckMobileDevices(dto, actionBy);

            var IsInsideFingerArea = false;

            var model = _mapper.Map<FingerAreaCheckPointLogModel>(dto);
            List<FingerAreaModel> fingerAreas = _unitOfWork.FingerAreaRepo.GetFingerArea();

            var filterByEmployee = Convert.ToBoolean(this._unitOfWork.ConfigParametersRepo.GetConfigParameterValueByKey(Convert.ToString(ConfigParametersKeys.CanAddEmployeesForFingerArea)));

            List<int?> employeeFingerAreas = new List<int?>();

            if (filterByEmployee)
            {
                employeeFingerAreas = _unitOfWork.FingerAreaRepo.EmployeeFingerArea(dto.EmployeeCode);
                // An employee with no assigned areas is rejected before any polygon test or log
                // write.
                if (employeeFingerAreas.Count == 0)
                {
                    throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgEmployeeNotInFingerArea);
                }

                fingerAreas = fingerAreas.Where(x => employeeFingerAreas.Contains(x.FingerAreaCode)).ToList();
            }

            // ToDictionary throws if two areas share a code; each area's points become a polygon
            // with longitude as x and latitude as y, the same axes as the point built below.
            var fingerAreaPolygons = fingerAreas.ToDictionary(x => x.FingerAreaCode, x => GeoLocation.GetPolygonFromFingerAreaModel(x));

            foreach (var item in fingerAreaPolygons)
            {
                // The loop ends at the first area that contains the point, so when areas overlap
                // the order of this dictionary decides which code is logged.
                IsInsideFingerArea = GeoLocation.ProcessPolygon(item.Value, Point.CreatePointFromLongitudeAndLatitude(dto.Longitude, dto.Latitude));
                if (IsInsideFingerArea == true)
                {
                    if (filterByEmployee)
                    {
                        if (!employeeFingerAreas.Contains(item.Key))
                        {
                            continue;
                        }
                    }
                    model.FingerAreaCode = item.Key;
                    _unitOfWork.FingerAreaRepo.AddFingerAreaCheckPointLogModel(model);

                    var normalizedFingerArea = fingerAreas.FirstOrDefault(x => x.FingerAreaCode == model.FingerAreaCode);

                    // Points are cleared only after the log is saved, so the returned DTO carries
                    // the area's data without its polygon.
                    normalizedFingerArea.FingerAreaPoints = null;

                    return _mapper.Map<FingerAreaDto>(normalizedFingerArea);
                }
            }

            if (IsInsideFingerArea == true && filterByEmployee)
            {
                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgEmployeeNotInFingerArea);
            }

            // This also covers an empty area list: with no polygons the flag stays false, so the
            // log is saved and the caller gets the out-of-range error.
            if (IsInsideFingerArea == false)
            {
                _unitOfWork.FingerAreaRepo.AddFingerAreaCheckPointLogModel(model);

                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.MsgTheSiteOutsideSpecifiedRanges);
            }

            return null;
        }

        public List<EmployeeFingerAreaPointDto> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode)
        {
            var employeeFingerAreasPoints = _unitOfWork.FingerAreaRepo.GetEmployeeFingerAreaPoint(employeeCode, sectionCode);

            return _mapper.Map<List<EmployeeFingerAreaPointgModel>, List<EmployeeFingerAreaPointDto>>(employeeFingerAreasPoints);
        }

        public List<EmployeeFingerAreaPointDto> GetEmployeeFingerPrintOutSideArea(int? employeeCode, DateTime? srchDate)
        {
            var employeeFingerAreasPoints = _unitOfWork.FingerAreaRepo.GetEmployeeFingerPrintOutSideArea(employeeCode, srchDate);

            return _mapper.Map<List<EmployeeFingerAreaPointDto>>(employeeFingerAreasPoints);
        }

        /// <summary>
        /// A user with a registered device must send the same device id, compared case-sensitively
        /// by String.Equals. A user with no device may not claim one registered to someone else;
        /// otherwise the device is saved for them. A matching device passes with no write.
        /// </summary>
        public void CheckMobileDevices(FingerAreaCheckPointLogDto dto, int actionBy)
        {
            var existingMobileDevice = _unitOfWork.FingerAreaRepo.GetMobileDeviceBySecurityUserCode(actionBy);

            if (existingMobileDevice != null && !String.Equals(existingMobileDevice.DeviceId, dto.DeviceId))
            {
                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.ThisDeviceRelatedToAnotherUser);
            }
            else if (existingMobileDevice == null && _unitOfWork.FingerAreaRepo.MobileDeviceIsExist(dto.DeviceId))
            {
                throw new DALTATO.Exceptions.CustomException(WorkflowCommonRes.ThisDeviceRelatedToAnotherUser);
            }
            else if (existingMobileDevice == null)
            {
                var newMobileDevice = new MobileDeviceModel()
                {
                    DeviceId = dto.DeviceId,
                    SecurityUserCode = actionBy,
                };
                _unitOfWork.FingerAreaRepo.SaveMobileDeviceId(newMobileDevice);
            }
        }

        public bool EditFingerAreaCheckPointLog(FingerAreaCheckPointLogDto dto, int actionBy)
        {
            ValidateRequest(dto);
            var model = _mapper.Map<FingerAreaCheckPointLogModel>(dto);
            return _unitOfWork.FingerAreaRepo.EditFingerAreaCheckPointLogModel(model);
        }

        /// <summary>
        /// GetValueOrDefault turns a null area code into 0, so a missing code and a zero code are
        /// rejected alike.
        /// </summary>
        private void ValidateRequest(FingerAreaCheckPointLogDto dto)
        {
            if (dto == null)
            {
                throw new DALTATO.Exceptions.CustomException(ValidationMessageRes.MsgRequestNotExist);
            }
            if (dto.EmployeeCode == 0)
            {
                throw new DALTATO.Exceptions.CustomException(ValidationMessageRes.ChooseAtLeastAnEmployeeLabel);
            }
            if (dto.FingerAreaCode.GetValueOrDefault() == 0)
            {
                throw new DALTATO.Exceptions.CustomException(ValidationMessageRes.ChooseFingerAreaLabel);
            }
        }
    }
}
