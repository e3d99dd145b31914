/*
 * Adds a second level to the one-level contract, whose elements are listed asynchronously for a
 * given first-level element id and keep their own selected id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageContainer2Level : ICloudStorageContainer1Level
    {
        string SecondLevelParameterKey { get; }
        string SecondLevelSelectedElementId { get; set; }
        string SecondLevelContainerName { get; }
        Task<IContainerElement[]> GetSecondLevelContainerElementsAsync(string firstLevelElementId, CancellationToken cancellationToken);
    }
}
