/*
 * ServiceKey and ServiceName together identify a service.
 */
namespace ValleLia.Web
{
    public interface IService
    {
        string ServiceKey { get; }
        string ServiceName { get; }
    }
}
