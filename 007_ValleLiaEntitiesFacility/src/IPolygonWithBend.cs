namespace ValleLia.Entities
{
    /// <summary>
    /// 曲がり（折れ点）を持つ多角形状のエンティティ（点列として番号で点を指せる）
    /// </summary>
    public interface IPolygonWithBend : IPolygon
    {
    }
}
