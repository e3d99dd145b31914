/*
 * Service that provides an ICloudStorageClient; the layered variants add container ids.
 */
namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageService : IService
    {
        ICloudStorageClient GetCloudStorageClient();
    }
}
