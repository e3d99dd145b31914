/*
 * A storage container exposed as an Id and a Name.
 */
namespace ValleLia.Web.CloudStorage
{
    public interface ICloudStorageContainer
    {
        string Id { get; }
        string Name { get; }
    }
}
