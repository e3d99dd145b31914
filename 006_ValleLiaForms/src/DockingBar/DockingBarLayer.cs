/*
 * Declares a docking bar that adds nothing in its constructor and only reports a fixed help topic
 * through IHelpTopic.
 */
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Docking;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms.DockingBar
{
  /// <summary>
  /// レイヤーバー
  /// </summary>

  public class DockingBarLayer : DockingControl, IHelpTopic
  {
    #region Lifecycle

    /// <summary>
    /// コンストラクタ
    /// </summary>

    public DockingBarLayer()
    {
    }

    #endregion

    #region ヘルプ

    /// <summary>
    /// ヘルプトピックを取得します
    /// </summary>
    /// <returns>ヘルプトピック</returns>
    public virtual string GetHelpTopic()
    {
      // The same constant key is returned for every instance unless a subclass overrides this
      // method.
      return "Main.LayerBar";
    }

    #endregion
  }
}
