/*
 * Data access for new-job recruit requests, built on MasterRequestRepo. Every master-request read
 * takes a base-class query and passes it through IncludeDetails, so each request arrives with its
 * new-job row, that row's lookups and conditions, and the parent request's row; the read then
 * pages the result or takes the first match. Add, Edit, UpdateRequestSectionCode and Remove only
 * stage changes on the shared _context. None of them saves, so the caller must save the context
 * before anything reaches the database.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class NewJobRequestRepo : MasterRequestRepo, INewJobRequestRepo
    {
        public NewJobRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// This hides the base GetAll rather than overriding it, so a call made through a
        /// MasterRequestRepo reference runs the base version. The includes are attached before
        /// ToPagingResult, so every paged row carries its details.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // Returns null when GetMasterRequestById matches no request.
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeDetails(base.GetDetails(id)).FirstOrDefault();
        }

        /// <summary>
        /// Loads the request with its parent and conditions, as the base GetById does, plus the job data.
        /// </summary>
        public WfMasterRequest GetByIdTrial(int id)
        {
            return IncludeDetails(GetQueryableMasterRequestById(id)).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        public void Add(WF_NewJobRequest entity)
        {
            _context.Set<WF_NewJobRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values and replaces the condition lines with the entity's.
        /// </summary>
        public void Edit(WF_NewJobRequest entity)
        {
            // Loads the tracked row together with its current conditions, which the RemoveRange
            // below needs to be loaded.
            var row = _context.Set<WF_NewJobRequest>().Include(p => p.NewJobRequestConditionNavigations)
                .FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // SetValues copies only scalar properties, so the incoming conditions are not applied
            // here; the steps below handle them.
            _context.Entry(row).CurrentValues.SetValues(entity);
            // Every existing condition is deleted first, so the request ends up with exactly the
            // incoming list, and a null list leaves it with none.
            _context.Set<WF_NewJobRequestCondition>().RemoveRange(row.NewJobRequestConditionNavigations);
            if (entity.NewJobRequestConditionNavigations != null)
            {
                // Zeroing each code lets the line be added as a new row, and the master code ties
                // it to this request whatever the caller set. Example: request 10 held conditions
                // coded 1 and 2, and the entity brings one line coded 2. Both old rows are
                // removed, and that line is inserted as a new row with MasterRequestCode 10.
                foreach (var item in entity.NewJobRequestConditionNavigations)
                {
                    item.NewJobRequestConditionCode = 0;
                    item.MasterRequestCode = entity.MasterRequestCode;
                }
                _context.Set<WF_NewJobRequestCondition>().AddRange(entity.NewJobRequestConditionNavigations);
            }
        }

        public void UpdateRequestSectionCode(WF_NewJobRequest entity)
        {
            var row = _context.Set<WF_NewJobRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            row.SectionCode = entity.SectionCode;
            // Marking only SectionCode as modified makes a save write just that column, even when
            // the new value equals the stored one.
            _context.Entry(row).Property(x => x.SectionCode).IsModified = true;
        }

        /// <summary>
        /// Removes the detail row and its conditions; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            // The condition rows are found by query, so they need not be loaded beforehand; the
            // master request itself is not removed by this method.
            _context.Set<WF_NewJobRequestCondition>().RemoveRange(_context.Set<WF_NewJobRequestCondition>().Where(p => p.MasterRequestCode == entity.MasterRequestCode));
            _context.Set<WF_NewJobRequest>().Remove(entity.NewJobRequestNavigations);
        }

        public List<WF_NewJobRequestCondition> GetRequestCondition(int masterRequestCode)
        {
            return _context.Set<WF_NewJobRequestCondition>()
                .Include(p => p.ConditionCodeNavigation).ThenInclude(p => p.ConditionCategoryCodeNavgation)
                .Where(p => p.MasterRequestCode == masterRequestCode).ToList();
        }

        public List<Condition> GetConditionsNotInRequestCondition(List<int> conditionCodes)
        {
            // Contains becomes a NOT IN filter, so an empty list returns every condition.
            return _context.Set<Condition>().Include(p => p.ConditionCategoryCodeNavgation)
                .Where(p => !conditionCodes.Contains(p.ConditionCode)).ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // Each Include restarts at the master request because a ThenInclude chain follows only
            // one branch; the repeated paths load sibling lookups of the same row. The parent's
            // row gets its level, general type and grade, but not its conditions.
            return query
                .Include(p => p.NewJobRequestNavigations).ThenInclude(p => p.LevelCodeNavigation)
                .Include(p => p.NewJobRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
                .Include(p => p.NewJobRequestNavigations).ThenInclude(p => p.EmployeeGradeCodeNavigation)
                .Include(p => p.NewJobRequestNavigations).ThenInclude(p => p.NewJobRequestConditionNavigations).ThenInclude(p => p.ConditionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.NewJobRequestNavigations).ThenInclude(p => p.LevelCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.NewJobRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.NewJobRequestNavigations).ThenInclude(p => p.EmployeeGradeCodeNavigation);
        }
    }
}
