using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms
{
  /// <summary>
  /// タブパネルイベント引数
  /// </summary>
  public class TabPanelEventArgs : EventArgs
  {
    #region Variables

    private string eventName;
    private uint id;
    private Rectangle itemRectangle;

    #endregion

    #region Lifecycle

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="eventName">イベント名</param>
    /// <param name="id">識別番号</param>
    /// <param name="itemRectangle">ボタンのRECT</param>
    public TabPanelEventArgs(string eventName, uint id, Rectangle itemRectangle)
    {
      // All three values are set only here and are exposed read-only, so handlers cannot change
      // the event's name, identifier or item bounds.
      this.eventName = eventName;
      this.id = id;
      this.itemRectangle = itemRectangle;
    }

    #endregion

    #region Properties

    /// <summary>
    /// イベント名
    /// </summary>
    public string EventName
    {
      get { return eventName; }
    }

    /// <summary>
    /// 識別番号
    /// </summary>
    public uint ID
    {
      get { return id; }
    }

    /// <summary>
    /// ボタンのRect
    /// </summary>
    public Rectangle ItemRectangle
    {
      get { return itemRectangle; }
    }

    #endregion
  }
}
