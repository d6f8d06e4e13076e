/*
 * A contract that reads one configuration value by key, returned untyped as object.
 */
using DAL.Workflow.Entities;
using System.Linq.Expressions;

namespace DAL.Workflow.IRepositories
{
    public interface IConfigParametersRepo
    {
        object GetConfigParameterValueByKey(string key);
    }
}
