/*
 * Declares basic-data operations for test types: listing, lookup, saving with an optional id, and
 * removal. Implementers must also satisfy ILogData.
 */
using DALTATO.ExtensionMethods.Paging;
using SharedKernel.Global.Dto;
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace BLL.Workflow._IAppServices.BasicData
{
    public interface ITestTypeService : ILogData
    {
        IList<TestTypeDto> GetAll();
        TestTypeDto GetById(int id);
        int Save(TestTypeDto model, int id = 0);
        /// <summary>
        /// Returns nothing, unlike the Remove of the other basic-data services, which returns an
        /// int.
        /// </summary>
        void Remove(int id);
    }
}
