/*
 * Declares a container with one selectable level: it lists elements asynchronously, keeps the
 * selected element id, and both exposes and parses service keys.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageContainer1Level
    {
        string FirstLevelParameterKey { get; }
        string FirstLevelSelectedElementId { get; set; }
        string FirstLevelContainerName { get; }
        Task<IContainerElement[]> GetFirstLevelContainerElementsAsync(CancellationToken cancellationToken);
        string ServiceKeyWithElementId { get; }
        void ParseServiceKey(string serviceKey);
    }
}
