/*
 * Declares the get, list, save and remove operations for KeepingTypeDTO records, with logging
 * inherited and no mail interface.
 */
using Models.Workflow;
using System.Collections.Generic;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface IKeepingTypeService : ILogData
    {
        KeepingTypeDTO GetById(int id);
        IList<KeepingTypeDTO> GetAll();

        int Save(KeepingTypeDTO model, int id = 0);

        void Remove(int id);
    }
}
