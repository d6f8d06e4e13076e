/*
 * A disposable contract for workflow tracks: one track by id, the bridge track id, and all tracks
 * for a request type.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;

namespace DAL.Workflow.IRepositories
{
    public interface ITrackRepo<TWfTrack> : IDisposable
    {
        TWfTrack GetById(int id); 
        int GetBridgeTrackId();
        List<WfTrack> GetTraksByRequestType(int requestType);
    }
}
