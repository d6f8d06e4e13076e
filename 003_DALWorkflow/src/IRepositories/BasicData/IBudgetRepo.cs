/*
 * Declares two int lookups that take the same list of section codes and one position code, so the
 * budget and actual figures come back for the same scope.
 */
using DAL.Workflow.Entities.BasicData;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface IBudgetRepo
    {
        int GetBudgetBySectionsAndPosition(List<string> sectionCodes, string positionCode);
        int GetActualBySectionsAndPosition(List<string> sectionCodes, string positionCode);
    }
}
