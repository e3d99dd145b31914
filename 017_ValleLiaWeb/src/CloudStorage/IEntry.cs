/*
 * Members shared by storage entries: Id, Name, Path, whether a parent exists, and read/write
 * access.
 */
namespace ValleLia.Web.CloudStorage
{
    public interface IEntry
    {
        string Id { get; }
        string Name { get; }
        string Path { get; }

        bool HasParent { get; }
        bool CanRead { get; }
        bool CanWrite { get; }
    }
}
