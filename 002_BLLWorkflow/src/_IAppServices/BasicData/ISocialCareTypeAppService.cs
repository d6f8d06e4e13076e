/*
 * Declares basic-data operations for social care types. Besides a full unpaged list, it offers a
 * paged search driven by QuickSearchDto. Implementers must also satisfy ILogData.
 */
using DALTATO.ExtensionMethods.Paging;
using SharedKernel.Global.Dto;
using Models.Workflow.BasicData.Dto;
using System.Collections.Generic;

namespace BLL.Workflow._IAppServices.BasicData
{
    public interface ISocialCareTypeAppService : ILogData
    {

        SocialCareTypeDto GetById(int id);

        IList<SocialCareTypeDto> GetAll();

        /// <summary>
        /// Paged alternative to GetAll that takes quick-search criteria.
        /// </summary>
        PagingResult<SocialCareTypeDto> GetAllSearch(QuickSearchDto search);

        int Save(SocialCareTypeDto model, int id = 0);

        int Remove(int id);
    }
}
