namespace ValleLia.Commands.RebroLink
{
  /// <summary>
  /// Revit SystemTypeのビルトインカテゴリ紐づけ用クラス
  /// </summary>
  public class RevitMEPSystemMapping
  {
    /// <summary>
    /// ビルトインカテゴリ
    /// </summary>
    public string BuiltInCategory;
    
    /// <summary>
    /// システムタイプ
    /// </summary>
    public string SystemName;
    
    /// <summary>
    /// ビルトインカテゴリに割り当てられているシステムタイプに紐づく打ち合わせ区分
    /// </summary>
    public uint PurposeID;
  }
}
