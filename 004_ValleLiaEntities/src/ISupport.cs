/*
 * Contract that returns the SupportInsertItems of a support entity.
 */
namespace ValleLia.Entities
{
    /// <summary>
    /// 支持材
    /// </summary>
    public interface ISupport
    {
        SupportInsertItems GetSupportInsertItems();
    }
}
