namespace ValleLia.Entities.Facility
{
    /// <summary>
    /// 配線は点列（GetPointCount、IsClosed、GetPointBaseName）で、点を番号で指す変更コマンドの対象になる。
    /// </summary>
    public partial class ElectricWire : IPolygon
    {
    }
}
