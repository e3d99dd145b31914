/*
 * Adds a second container level below the primary one. Secondary containers are listed per primary
 * container id, and a client is obtained for a primary and secondary id pair.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageDoubleLayeredService : ICloudStorageLayeredService
    {
        string CloudStorageSecondaryContainerName { get; }

        Task<ICloudStorageContainer[]> GetContainersAsync(string primaryContainerId, CancellationToken cancellationToken);
        ICloudStorageClient GetCloudStorageClient(string primaryContainerId, string secondaryContainerId);
    }
}
