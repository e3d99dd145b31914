/*
 * Describes a listed container element by its identifier and name.
 */
namespace ValleLia.Web.CloudStorage
{
    public interface IContainerElement
    {
        string Id { get; }
        string Name { get; }
    }
}
