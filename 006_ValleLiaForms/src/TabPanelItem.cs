using System.Drawing;

namespace ValleLia.Forms
{
  /// <summary>
  /// タブパネルのアイテム
  /// </summary>

  public class TabPanelItem
  {
    /// <summary>
    /// 識別番号
    /// </summary>

    public uint ID = 0;

    /// <summary>
    /// テキスト
    /// </summary>

    public string Text = null;

    /// <summary>
    /// 画像
    /// </summary>
    public Image Image = null;

    /// <summary>
    /// サイズ
    /// </summary>
    public int Size = 0;

    /// <summary>
    /// 重なったら前になる
    /// </summary>

    public bool FixTail = false;

    /// <summary>
    /// タブの色(0以外なら指定)
    /// </summary>

    public uint Color = 0;
  }
}
