/*
 * Declares the signature side of permission requests: saving one signature step or all of a
 * request's signatures, request history, a user's paged list and count, and reads by request or
 * signature id. It extends IDisposable, so the holder disposes it after use.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.AttendanceRequests;
using SharedKernel.Workflow;

namespace DAL.Workflow.IRepositories.AttendanceRequests
{
    public interface IPermissionRequestSignatureRepo: IDisposable
    {
        void SaveRequestSignatures(PermissionRequest entity);
        /// <summary>
        /// Returns an int and reports the following signature id through nextSignId; the list of
        /// long signature codes defaults to null.
        /// </summary>
        int SaveSignature(PermissionRequestSignature entity, RequestType requestType, out long nextSignId, List<long> permissionRequestSignatureCodes = null);
        List<PermissionRequest> GetRequestHistory(RequestSearchModel requestSearchModel);
        PagingResult<PermissionRequestSignature> GetPermissionRequestSignaturesByUser(RequestSearchModel searchModel);
        List<PermissionRequestSignature> GetPermissionRequestsSignatures(long id);
        PermissionRequestSignature GetSignatureById(long permissionRequestSignatureCode);
        int GetCountByUser(int userId);
        long GetSignatureIdForNotificationFirstSign(long RequestId);
        List<PermissionRequestSignature> GetAll(long id);
    }
}
