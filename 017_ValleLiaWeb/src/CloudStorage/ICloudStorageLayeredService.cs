/*
 * Storage divided into primary containers. List them with GetContainersAsync, then pass one
 * container's Id to GetCloudStorageClient.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageLayeredService : ICloudStorageService
    {
        string CloudStoragePrimaryContainerName { get; }

        Task<ICloudStorageContainer[]> GetContainersAsync(CancellationToken cancellationToken);
        ICloudStorageClient GetCloudStorageClient(string primaryContainerId);
    }
}
