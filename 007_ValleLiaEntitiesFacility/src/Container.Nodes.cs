namespace ValleLia.Entities.Facility
{
  using static ValleLia.Application;
  using ValleLia.Databases;
  using ValleLia.Drawing;
  using ValleLia.Math;
  using ValleLia.Properties;
  using ValleLia.Shading;
  using ValleLia.Tools;
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Reflection.Emit;

  /// <summary>
  /// 配管経路クラス
  /// </summary>
  [Serializable]
  public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
  {
    #region メンバ変数

    /// <summary>配管経路（コンテナ構成部材が繫がるノード構成）</summary>
    private ContainerNode nodes;
    #endregion

    #region プロパティ
    /// <summary>
    /// 経路先頭ノードを取得・設定
    /// </summary>
    public ContainerNode Nodes { get; set; }
    #endregion
  }
}
