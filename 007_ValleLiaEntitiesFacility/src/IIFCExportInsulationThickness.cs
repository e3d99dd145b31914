namespace ValleLia.Entities
{
    /// <summary>
    /// IFC出力で保温厚を出すエンティティ
    /// </summary>
    public interface IIFCExportInsulationThickness
    {
    }
}
