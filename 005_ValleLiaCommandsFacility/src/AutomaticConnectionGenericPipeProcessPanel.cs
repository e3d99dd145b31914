/*
 * A single read-only material box, laid out in the designer half with a fixed text, makes up the
 * whole panel. It accepts the process-panel setting call but ignores it, so the text never
 * changes. The parentPanel argument is not kept.
 */
namespace ValleLia.Commands.Facility
{
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.ExceptionServices;
  using System.Security.Permissions;
  using static ValleLia.Application;
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;

  /// <summary> 
  /// AutomaticConnectionGenericPipeProcessPanel の概要の説明です。
  /// </summary>
  public partial class AutomaticConnectionGenericPipeProcessPanel : UserControl, IAutomaticConnectionProcessPanel
  {
    public AutomaticConnectionGenericPipeProcessPanel(UserControl parentPanel)
    {
      // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
      InitializeComponent();

      // This runs after InitializeComponent, once the material box has been created.
      DpiHelper.SetupDefaultFont(this);
    }

    public virtual void SetSetting(AutomaticConnectionSetting setting)
    {
    }
  }
}
