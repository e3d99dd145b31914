/*
 * This panel has no input controls and only passes a setting's name and comment through.
 * SetSetting copies the two values into fields, and GetSetting puts them into a new generic-pipe
 * setting. Validation always passes, and Enter-key focus handling adds nothing.
 */
namespace ValleLia.Commands.Facility
{
  using System;
  using System.Windows.Forms;
  using System.Diagnostics.CodeAnalysis;
  using System.Runtime.ExceptionServices;
  using System.Security.Permissions;
  using System.Runtime.InteropServices;
  using static ValleLia.Application;
  using ValleLia.Forms;
  using ValleLia.Tools;

  /// <summary> 
  /// AutomaticConnectionGenericPipeSettingPanel の概要の説明です。
  /// </summary>
  public partial class AutomaticConnectionGenericPipeSettingPanel : UserControl, IAutomaticConnectionSettingPanel
  {
    /// <summary>
    /// Both fields start as empty strings, so calling GetSetting before SetSetting returns empty
    /// values rather than null.
    /// </summary>
    private String settingName = "";
    private String settingComment = "";

    public AutomaticConnectionGenericPipeSettingPanel(Form settingDialog)
    {
      // この呼び出しは、Windows.Forms フォーム デザイナで必要です。
      InitializeComponent();

      DpiHelper.SetupDefaultFont(this);
    }

    public virtual void SetSetting(AutomaticConnectionSetting setting)
    {
      this.settingName = setting.SettingName;
      this.settingComment = setting.Comment;
    }

    public virtual AutomaticConnectionSetting GetSetting()
    {
      // A new object is built on every call, so two callers never get the same instance.
      AutomaticConnectionGenericPipeSetting setting = new AutomaticConnectionGenericPipeSetting();

      setting.SettingName = this.settingName;
      setting.Comment = this.settingComment;
      return (setting);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsValidParameters(ref String[] invalidMessages)
    {
      // There are no inputs to check, so invalidMessages is never written.
      return true;
    }

    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
    }
  }
}
