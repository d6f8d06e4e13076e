using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    public class ConfigParametersRepo : IConfigParametersRepo
    {
        private WorkflowContext _context;

        public ConfigParametersRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The stored text value of the key, or null when the key is not configured.
        /// </summary>
        public object GetConfigParameterValueByKey(string key)
        {
            return _context.Set<ConfigParameter>().Where(p => p.ConfigKey == key).Select(p => p.ConfigValue).FirstOrDefault();
        }
    }
}
