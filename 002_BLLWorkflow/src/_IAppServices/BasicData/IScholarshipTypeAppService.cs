/*
 * Declares basic-data operations for scholarship types: lookup by int id, listing, saving with an
 * optional id, and removal returning an int. Implementers must also satisfy ILogData.
 */
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace BLL.Workflow._IAppServices.BasicData
{
    public interface IScholarshipTypeAppService : ILogData
    {

        ScholarshipTypeDto GetById(int id);
        IList<ScholarshipTypeDto> GetAll();
        int Save(ScholarshipTypeDto model, int id = 0);
        int Remove(int id);
    }
}
