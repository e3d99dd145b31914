/*
 * Holds a part's placement settings: panel type codes, three rotation angles, alignment, layer and
 * visibility flags, plus their defaults. New instances and both static presets start from the
 * constructor's values. Read and Write move the settings through a dictionary reader or writer
 * under a key prefix, and Copy and Clone duplicate them. GetDefaultMatrix combines the angles into
 * one rotation matrix. PanelDefaultHeight is carried by Copy but is neither read nor written.
 */
using ValleLia.Tools;
using ValleLia.Math;
using System;

namespace ValleLia.Databases
{
  /// <summary>
  /// 部材配置情報
  /// </summary>
  [Serializable]
  public class PartsSpotInfo
  {
    /// <summary>
    /// 面高さタイプ
    /// </summary>
    public short PanelTypeHeight;
    
    /// <summary>
    /// 面基準位置高さタイプ
    /// </summary>
    public short PanelTypeAlignment;
    
    /// <summary>
    /// 単独処理タイプ
    /// </summary>
    public short PanelTypeSingle;
    
    /// <summary>
    /// 面サイズタイプ
    /// </summary>
    public short PanelTypeSize;
    
    /// <summary>
    /// X回転角
    /// </summary>
    public double AngleX;
    
    /// <summary>
    /// Y回転角
    /// </summary>
    public double AngleY;
    
    /// <summary>
    /// Z回転角
    /// </summary>
    public double AngleZ;
    /// <summary>
    /// 基準位置キー
    /// </summary>
    public string AlignmentKey;
    /// <summary>
    /// 基準位置インデックス
    /// </summary>
    public short AlignmentIndex;

    /// <summary>
    /// 記号かどうか
    /// </summary>
    public bool IsSpot;

    /// <summary>
    /// レイヤー名
    /// </summary>
    public string LayerName;

    /// <summary>
    /// 部材の非表示
    /// </summary>
    public bool HideParts;

    /// <summary>
    /// 面高さ既定値(文字列に変更)
    /// </summary>
    public string PanelDefaultHeight;

    /// <summary>
    /// 初期化する
    /// </summary>
    public PartsSpotInfo() : base()
    {
      // These are the starting values for every instance, including the ones DefaultInfo and
      // DefaultSymbolInfo return.
      PanelTypeHeight = 2;
      PanelTypeAlignment = 1;
      PanelTypeSingle = 0;
      PanelTypeSize = 0;
      AngleX = 0.0;
      AngleY = 0.0;
      AngleZ = 0.0;
      AlignmentKey = "BSC";
      AlignmentIndex = 0;
      IsSpot = false;
      LayerName = "部材";
      HideParts = false;
      PanelDefaultHeight = "";
    }
    /// <summary>
    /// 既定値の配置情報を求める
    /// </summary>
    public static PartsSpotInfo DefaultInfo
    {
      // Each access builds a new instance, so a caller can change it without altering later
      // defaults.
      get
      {
        PartsSpotInfo info = new PartsSpotInfo();
        return info;
      }
    }
    /// <summary>
    /// 記号の既定値の配置情報を求める
    /// </summary>
    public static PartsSpotInfo DefaultSymbolInfo
    {
      get
      {
        PartsSpotInfo info = new PartsSpotInfo();
        // Only the height type and the layer differ from DefaultInfo; PanelTypeAlignment is set to
        // 1, the same as the constructor's value.
        info.PanelTypeHeight = 0;
        info.PanelTypeAlignment = 1;
        info.LayerName = "記号";
        return info;
      }
    }
    /// <summary>
    /// 配置情報を読込む
    /// </summary>
    /// <param name="reader"></param>
    public void Read(DictionaryReader reader, string key)
    {
      // Key names and order must stay in step with Write; PanelDefaultHeight has no entry here.
      reader.ReadInt16(key + "PanelTypeHeight", ref this.PanelTypeHeight);
      reader.ReadInt16(key + "PanelTypeAlignment", ref this.PanelTypeAlignment);
      reader.ReadInt16(key + "PanelTypeSingle", ref this.PanelTypeSingle);
      reader.ReadInt16(key + "PanelTypeSize", ref this.PanelTypeSize);
      reader.ReadDouble(key + "AngleX", ref this.AngleX);
      reader.ReadDouble(key + "AngleY", ref this.AngleY);
      reader.ReadDouble(key + "AngleZ", ref this.AngleZ);
      reader.ReadString(key + "AlignmentKey", ref this.AlignmentKey);
      reader.ReadInt16(key + "AlignmentIndex", ref this.AlignmentIndex);
      reader.ReadBoolean(key + "IsSpot", ref this.IsSpot);
      reader.ReadString(key + "LayerName", ref this.LayerName);
      reader.ReadBoolean(key + "HideParts", ref this.HideParts);
    }
    /// <summary>
    /// 配置情報を書込む
    /// </summary>
    /// <param name="write"></param>
    public void Write(DictionaryWriter write, string key)
    {
      // The fields are copied to locals first, and the keys written match Read one for one.
      bool hideParts = this.HideParts;
      string layerName = this.LayerName;
      bool isSpot = this.IsSpot;
      short alignmentIndex = this.AlignmentIndex;
      string alignmentKey = this.AlignmentKey;
      double angleZ = this.AngleZ;
      double angleY = this.AngleY;
      double angleX = this.AngleX;
      short panelTypeSize = this.PanelTypeSize;
      short panelTypeSingle = this.PanelTypeSingle;
      short panelTypeAlignment = this.PanelTypeAlignment;
      short panelTypeHeight = this.PanelTypeHeight;
      write.WriteInt16(key + "PanelTypeHeight", panelTypeHeight);
      write.WriteInt16(key + "PanelTypeAlignment", panelTypeAlignment);
      write.WriteInt16(key + "PanelTypeSingle", panelTypeSingle);
      write.WriteInt16(key + "PanelTypeSize", panelTypeSize);
      write.WriteDouble(key + "AngleX", angleX);
      write.WriteDouble(key + "AngleY", angleY);
      write.WriteDouble(key + "AngleZ", angleZ);
      write.WriteString(key + "AlignmentKey", alignmentKey);
      write.WriteInt16(key + "AlignmentIndex", alignmentIndex);
      write.WriteBoolean(key + "IsSpot", isSpot);
      write.WriteString(key + "LayerName", layerName);
      write.WriteBoolean(key + "HideParts", hideParts);
    }
    /// <summary>
    ///回転角から行列を求める
    /// </summary>
    /// <returns></returns>
    public Matrix GetDefaultMatrix()
    {
      // Each rotation is multiplied on the left of the running product, so the result is RotationZ
      // * RotationY * RotationX. Matrix products do not commute, so swapping these blocks changes
      // the orientation. With only AngleZ nonzero, the result is RotationZ(AngleZ) alone.
      Matrix matrix = Matrix.Identity;

      //Ｘ軸の回転角を取得
      double angle = this.AngleX;
      // A zero angle is skipped, which gives the same result as multiplying by the identity.
      if (0 != angle)
        matrix = Matrix.RotationX(angle) * matrix;

      //Ｙ軸の回転角を取得
      angle = this.AngleY;
      if (0 != angle)
        matrix = Matrix.RotationY(angle) * matrix;

      //Ｚ軸の回転角を取得
      angle = this.AngleZ;
      if (0 != angle)
        matrix = Matrix.RotationZ(angle) * matrix;
      return matrix;
    }    /// <summary>
         /// この配置情報のコピー
         /// </summary>
         /// <returns></returns>
    public PartsSpotInfo Clone()
    {
      // The clone starts from the defaults, and Copy then overwrites every field,
      // PanelDefaultHeight included.
      PartsSpotInfo clone = new PartsSpotInfo();

      clone.Copy(this);

      return clone;
    }
    /// <summary>
    /// コピー
    /// </summary>
    /// <param name="base"></param>
    public void Copy(PartsSpotInfo @base)
    {
      // All thirteen fields are copied; a field not listed here would keep its default value in
      // clones.
      this.PanelTypeHeight = @base.PanelTypeHeight;
      this.PanelTypeAlignment = @base.PanelTypeAlignment;
      this.PanelTypeSingle = @base.PanelTypeSingle;
      this.PanelTypeSize = @base.PanelTypeSize;
      this.AngleX = @base.AngleX;
      this.AngleY = @base.AngleY;
      this.AngleZ = @base.AngleZ;
      this.AlignmentKey = @base.AlignmentKey;
      this.AlignmentIndex = @base.AlignmentIndex;
      this.IsSpot = @base.IsSpot;
      this.LayerName = @base.LayerName;
      this.HideParts = @base.HideParts;
      this.PanelDefaultHeight = @base.PanelDefaultHeight;
    }
  }
}
