/*
 * Reads, saves and deletes scholarship types through the unit of work, using AutoMapper to map
 * between the ScholarshipType entity and its DTO. Save and Remove copy the LogData property into
 * the unit of work before their changes are committed, so LogData must be set on the service
 * before these calls for it to reach the commit. A lookup or removal of a missing id throws
 * CustomException with the shared not-exist message.
 */
using AutoMapper;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.BasicData;
using DAL.Workflow;
using DAL.Workflow.Entities.BasicData;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.BasicData.Resource;
using DALTATO.Exceptions;
using System.Collections.Generic;
using SharedKernel.Global;

namespace BLL.Workflow.AppServices.BasicData
{
    public class ScholarshipTypeAppService : IScholarshipTypeAppService, ILogData
    {
        private readonly IMapper _mapper;
        private readonly IUnitOfWork _unitOfWork;

        public LogData LogData { get; set; }

        public ScholarshipTypeAppService(IUnitOfWork unitOfWork, IMapper mapper)
        {
            this._unitOfWork = unitOfWork;
            this._mapper = mapper;
        }

        public ScholarshipTypeDto GetById(int id)
        {
            var data = _unitOfWork.ScholarshipTypeRepo.GetById(id);
            if (data != null)
            {
                return _mapper.Map<ScholarshipTypeDto>(data);
            }
            throw new CustomException(BasicDataRes.ScholarshipTypeNotExist);
        }

        public IList<ScholarshipTypeDto> GetAll()
        {
            var data = _unitOfWork.ScholarshipTypeRepo.GetAll();
            return _mapper.Map<IList<ScholarshipTypeDto>>(data);
        }

        public int Save(ScholarshipTypeDto model, int id = 0)
        {
            _unitOfWork.LogData = LogData;
            var entity = _mapper.Map<ScholarshipTypeDto, ScholarshipType>(model);
            // An id of 0 means insert. Any other id is written into the entity's key, overriding
            // the code the DTO carried, and the entity is edited.
            if (id == 0)
            {
                _unitOfWork.ScholarshipTypeRepo.Add(entity);
            }
            else
            {
                entity.ScholarshipTypeCode = id;
                _unitOfWork.ScholarshipTypeRepo.Edit(entity);
            }
            var result = _unitOfWork.Commit();
            // Copies the entity's key back into the caller's model after Commit, so the caller
            // sees the code of the saved row. The method itself returns Commit's result.
            model.ScholarshipTypeCode = entity.ScholarshipTypeCode;
            return result;
        }

        public int Remove(int id)
        {
            _unitOfWork.LogData = LogData;
            var entity = _unitOfWork.ScholarshipTypeRepo.GetById(id);
            if (entity == null)
            {
                throw new CustomException(BasicDataRes.ScholarshipTypeNotExist);
            }
            // Removal is staged on the repository and only takes effect through the Commit on the
            // next line.
            _unitOfWork.ScholarshipTypeRepo.Remove(entity);
            return _unitOfWork.Commit();
        }
    }
}
