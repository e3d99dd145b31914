/*
 * Yes/No prompt saying the given name is already set on an element by another setting, with a
 * check box whose state Eternal reports after the dialog closes.
 */
using System.Windows.Forms;

namespace ValleLia.Commands.Common
{
  /// <summary>
  /// ハイパーリンク設定確認ダイアログクラス
  /// </summary>
  public partial class HyperLinkInformationDialog : 
    System.Windows.Forms.Form
  {
    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="name">名称</param>
    public HyperLinkInformationDialog(string name)
    {
      InitializeComponent();
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);

      // The name is placed inside the corner brackets of the first message line.
      messageLabel1.Text = string.Format("｢{0}｣は別の設定で既に要素に設定されています。", name);
    }
    #endregion

    #region メンバ プロパティ
    /// <summary>
    /// ずっと
    /// </summary>
    public bool Eternal
    {
      get { return eternalCheckBox.Checked; }
    }
    #endregion
  }
}
