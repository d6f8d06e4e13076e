/*
 * Reads and stages writes for assignment requests, each attached to a workflow master request. The
 * read methods take a query from the MasterRequestRepo base and add eager loading for the
 * assignment request and its section, general type, contract, basis and currency lookups. They
 * load the same set again for the parent request, so a request and its parent arrive with their
 * lookups filled in. Add, Edit and Remove only change what the WorkflowContext tracks; none of
 * them calls SaveChanges, so the caller must save.
 */
#nullable enable
using System;
using System.Linq;
using System.Linq.Expressions;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Repositories.RecruitRequests;
/// <summary>
/// Shares master request querying with MasterRequestRepo and adds the assignment-specific loading
/// and writes.
/// </summary>
public class AssignmentRequestRepository: MasterRequestRepo,IAssignmentRequestRepo
{
    public AssignmentRequestRepository(WorkflowContext context) : base(context)
    {
        // Add, Edit and Remove all work through _context.
        _context = context;
    }
    /// <summary>
    /// The predicate is passed to the base GetAll, and paging comes last so the includes are part
    /// of the paged query. In EF Core each ThenInclude chain needs its own Include, so repeating
    /// Include on the same navigation does not load it twice.
    /// </summary>
    public PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
    {
        return GetAll(search, Getpredicate(search))
            .Include(p => p.AssignmentRequestNavigations)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.GeneralTypeCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.ContractNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .ToPagingResult(search.PagingRequest);
    }
    /// <summary>
    /// Builds a quick-search filter that matches when the text appears in any one of eleven fields:
    /// the section code, or the name or Arabic name of a lookup. EF Core turns each Contains into a
    /// substring test in SQL. If quick search is off or the text is null or empty, the method
    /// returns null.
    /// </summary>
    private Expression<Func<WfMasterRequest, bool>>? Getpredicate(RequestSearchModel search)
    {
        // For example, IsQuickSearch true with SrchQuickSearch "" skips this branch and returns
        // null.
        if (search.IsQuickSearch && !string.IsNullOrEmpty(search.SrchQuickSearch))
            return p =>
                p.AssignmentRequestNavigations.SectionCode.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.SectionCodeNavigation.Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.SectionCodeNavigation.ArabicName.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.GeneralTypeCodeNavigation.Arabic_Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.GeneralTypeCodeNavigation.Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.CurrencyNavigation.Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.CurrencyNavigation.ArabicName.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.BasisNavigation.Arabic_Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.BasisNavigation.Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.ContractNavigation.Name.Contains(search.SrchQuickSearch) ||
                p.AssignmentRequestNavigations.ContractNavigation.ArabicName.Contains(search.SrchQuickSearch);
        // null is what the base GetAll receives when no quick search applies.
        return null;
    }
    
    /// <summary>
    /// Starts from GetMasterRequestWithOutSigById and adds the same graph as GetAll. FirstOrDefault
    /// returns null when no request matches the id.
    /// </summary>
    public WfMasterRequest? GetWithOutSigById(int id)
    {
        return GetMasterRequestWithOutSigById(id).Include(p => p.AssignmentRequestNavigations)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.GeneralTypeCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.ContractNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .FirstOrDefault();
    }
    
    /// <summary>
    /// Same graph as GetWithOutSigById, but built on the base GetDetails query. The base method is
    /// reached with base. because this class declares its own GetDetails.
    /// </summary>
    public WfMasterRequest? GetDetails(int id)
    {
        return base.GetDetails(id).Include(p => p.AssignmentRequestNavigations)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.GeneralTypeCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.ContractNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .FirstOrDefault();
    }
    /// <summary>
    /// Same graph again, built on GetMasterRequestById. The three single-row getters differ only in
    /// the base query they start from.
    /// </summary>
    public WfMasterRequest? GetById(int id)
    {
        return GetMasterRequestById(id).Include(p => p.AssignmentRequestNavigations)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.GeneralTypeCodeNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p => p.ContractNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.SectionCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.GeneralTypeCodeNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.ContractNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.BasisNavigation)
            .Include(p => p.ParentRequestNavigation).ThenInclude(p=>p.AssignmentRequestNavigations).ThenInclude(p=>p.CurrencyNavigation)
            .FirstOrDefault();
    }


    /// <summary>
    /// Marks the entity for insertion. It is written only when the context is saved.
    /// </summary>
    public void Add(AssignmentRequest entity)
    {
        _context.AssignmentRequests.Add(entity);
    }

    public void Edit(AssignmentRequest entity)
    {
        // Loads the stored row with the same MasterRequestCode so the context tracks it. This
        // method assumes that row exists; the ! only silences the nullable warning.
        var entityToUpdate = _context.AssignmentRequests.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
        // Copies the incoming scalar values onto the tracked row, so EF Core marks just the
        // properties that changed as modified. Navigation properties on entity are not copied.
        _context.Entry(entityToUpdate!).CurrentValues.SetValues(entity);
    }

    public void Remove(WfMasterRequest entity)
    {
        // Deletes only the assignment request attached to the master, not the master itself. The
        // navigation must already be loaded, for example by GetById.
        _context.AssignmentRequests.Remove(entity.AssignmentRequestNavigations);
    }
}
