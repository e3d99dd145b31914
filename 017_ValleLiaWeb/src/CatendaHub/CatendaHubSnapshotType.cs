/*
 * Snapshot image formats; None (zero) is distinct from Unknown (one).
 */
namespace ValleLia.Web.CatendaHub
{
    public enum CatendaHubSnapshotType
    {
        None = 0,
        Unknown = 1,
        Jpg = 2,
        Png = 3,
    }
}
