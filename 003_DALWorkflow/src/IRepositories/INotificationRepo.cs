/*
 * A disposable contract with one operation that adds a Notification entity.
 */
using System;
using DAL.Workflow.Models;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories
{
    public interface INotificationRepo : IDisposable
    {
        void Add(Notification entity);
    }
}
