/*
 * This read-only panel shows the material a refrigerant-or-drain connection will use. For
 * refrigerant it shows a fixed text; otherwise it shows the setting's material name. Its layout
 * and texts are applied from the class's resources through ComponentResourceManager.
 */
namespace ValleLia.Commands.Facility
{
  using System.Resources;
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.ExceptionServices;
  using System.Security.Permissions;
  using static ValleLia.Application;
  using ValleLia.Forms.Controls;
  using ValleLia.Tools;

  /// <summary> 
  /// AutomaticConnectionRefrigerantOrDrainProcessPanel の概要の説明です。
  /// </summary>
  public partial class AutomaticConnectionRefrigerantOrDrainProcessPanel : UserControl, IAutomaticConnectionProcessPanel
  {
    public AutomaticConnectionRefrigerantOrDrainProcessPanel(UserControl parentPanel)
    {
      // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
      InitializeComponent();

      DpiHelper.SetupDefaultFont(this);
    }

    public virtual void SetSetting(AutomaticConnectionSetting setting)
    {
      // A direct cast, so passing any other setting type throws InvalidCastException.
      AutomaticConnectionRefrigerantOrDrainSetting automaticConnectionSetting = (AutomaticConnectionRefrigerantOrDrainSetting) setting;

      if (automaticConnectionSetting.IsRefrigerantPurpose)
      {
        this.materialValueBox.Value = "自動(接続口の材料)";
      }
      else
      {
        // For drain, the box shows the material name exactly as the setting stores it.
        this.materialValueBox.Value = automaticConnectionSetting.MaterialName;
      }
    }
  }
}
