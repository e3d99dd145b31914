/*
 * Declares a docking bar with an empty constructor whose only member of its own returns a fixed
 * IHelpTopic key.
 */
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms.Docking;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms.DockingBar
{
  /// <summary>
  /// プロパティバー
  /// </summary>

  public class DockingBarProperty : DockingControl, IHelpTopic
  {
    #region Lifecycle

    /// <summary>
    /// コンストラクタ
    /// </summary>

    public DockingBarProperty()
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
      // Constant for all instances unless a subclass overrides this virtual method.
      return "Guide.Property";
    }

    #endregion
  }
}
