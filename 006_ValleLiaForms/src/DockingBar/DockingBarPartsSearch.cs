/*
 * Declares a docking bar with an empty constructor whose only member of its own reports a constant
 * help topic key via IHelpTopic.
 */
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Docking;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms.DockingBar
{
  /// <summary>
  /// 部品検索バー
  /// </summary>
  public class DockingBarPartsSearch : DockingControl, IHelpTopic
  {
    #region Lifecycle

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DockingBarPartsSearch()
    {
    }

    #endregion

    #region IHelpTopic メンバ

    /// <summary>
    /// ヘルプトピックを取得します
    /// </summary>
    /// <returns>ヘルプトピック</returns>
    public virtual string GetHelpTopic()
    {
      // Every instance returns this same key unless a subclass overrides the virtual method.
      return "Main.PartsSearchBar";
    }

    #endregion
  }
}
