namespace ValleLia.Web.CloudStorage
{
    /// <summary>
    /// A folder of a storage service.
    /// </summary>
    public interface IDirectory : IEntry
    {
    }
}
