using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using DAL.Workflow;
using DALTATO.Dapper;

namespace BLL.Workflow.Helper
{
    /// <summary>
    /// Attachments and employee images in Azure Blob Storage: the account is the ConfigParameter
    /// AzureStorageConnectionString, the container the plan's name in lower case, and a request's
    /// blobs sit under {folder}/{type folder}/{request folder}/, an employee's under
    /// EmployeesImage/{employee code}/.
    /// </summary>
    public class AzureStorageManagement
    {
        private readonly AzureServicePlanEnum _plan;
        private readonly string _prefix;

        public AzureStorageManagement(AzureServicePlanEnum plan, string folder, string requestFolder, string typeFolder)
        {
            _plan = plan;
            _prefix = string.Join("/", new[] { folder, typeFolder, requestFolder }.Where(p => !string.IsNullOrEmpty(p))) + "/";
        }

        public AzureStorageManagement(AzureServicePlanEnum plan, string employeeCode)
        {
            _plan = plan;
            _prefix = "EmployeesImage/" + employeeCode + "/";
        }

        public async Task UploadFile(string fileName, Stream content)
        {
            var container = await GetContainer();
            await container.GetBlobClient(_prefix + fileName).UploadAsync(content, true);
        }

        /// <summary>
        /// The blob's bytes, or null when there is no such blob.
        /// </summary>
        public async Task<byte[]> ReadFile(string fileName)
        {
            var blob = (await GetContainer()).GetBlobClient(_prefix + fileName);
            if (!(await blob.ExistsAsync()).Value)
                return null;
            return (await blob.DownloadContentAsync()).Value.Content.ToArray();
        }

        public Task<byte[]> ReadEmployeeFile(string fileName)
        {
            return ReadFile(fileName);
        }

        /// <summary>
        /// Deletes every blob under this folder.
        /// </summary>
        public async Task DeleteFolder()
        {
            var container = await GetContainer();
            await foreach (var item in container.GetBlobsAsync(new GetBlobsOptions { Prefix = _prefix }))
            {
                await container.DeleteBlobIfExistsAsync(item.Name);
            }
        }

        private async Task<BlobContainerClient> GetContainer()
        {
            var connectionString = DapperDataLayer.Query<string>(ApplicationContext.ConnectionManager.BranchConnectionString,
                "select ConfigValue from ConfigParameter where ConfigKey = 'AzureStorageConnectionString'").FirstOrDefault();
            var container = new BlobContainerClient(connectionString, _plan.ToString().ToLowerInvariant());
            await container.CreateIfNotExistsAsync();
            return container;
        }
    }
}
