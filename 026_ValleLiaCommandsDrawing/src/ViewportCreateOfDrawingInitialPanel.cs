/*
 * Presents settings for a mark (length, arrow width, arrow length) and its text (format,
 * billboard, background) and carries them to and from a LocalSettingsData store. Each public
 * property reads or writes its control directly, so the controls are the only place the values
 * live. ImportSettings fills the controls through those properties, using the default passed to
 * each GetDouble or GetBoolean call. ExportSettings writes the values back under the same keys.
 * The host calls UpdatePanel to hand over its dialog, and ParamChanged subscribers are reached
 * through raise_ParamChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 図面ビューポート作成コマンドの設定パレットです。
  /// </summary>
  public class ViewportCreateOfDrawingInitialPanel : System.Windows.Forms.UserControl, ILocalSettingsPanel
  {
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label1;
    private ValueBox markLengthValueBox;
    private ValueBox markArrowWValueBox;
    private TextFormatSettingButton textFormatSettingButton;
    private ValueBox markArrowLValueBox;
    private System.ComponentModel.Container components;
    private ILocalSettingsDialog parentDialog;

  
    /// <summary>
    /// ビューポート作成設定パレットのインスタンスを初期化します。
    /// </summary>
    public ViewportCreateOfDrawingInitialPanel()
    {
      // Set only after every setup step has succeeded. If any step throws, the finally block still
      // sees false and disposes the half-built control before the exception leaves the
      // constructor.
      bool initialized = false;
      try
      {
        this.InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl) this);
        // These are preset strings for the combo-style boxes. The ImportSettings defaults are
        // among them: 10 for length, 4 for arrow length and 2 for arrow width.
        this.markLengthValueBox.Items.Add((object) "6");
        this.markLengthValueBox.Items.Add((object) "8");
        this.markLengthValueBox.Items.Add((object) "10");
        this.markLengthValueBox.Items.Add((object) "12");
        this.markLengthValueBox.Items.Add((object) "14");
        this.markArrowLValueBox.Items.Add((object) "2");
        this.markArrowLValueBox.Items.Add((object) "3");
        this.markArrowLValueBox.Items.Add((object) "4");
        this.markArrowLValueBox.Items.Add((object) "5");
        this.markArrowLValueBox.Items.Add((object) "6");
        this.markArrowWValueBox.Items.Add((object) "1");
        this.markArrowWValueBox.Items.Add((object) "2");
        this.markArrowWValueBox.Items.Add((object) "3");
        GC.KeepAlive((object) this);
        initialized = true;
      }
      finally
      {
        if (!initialized)
          base.Dispose(true);
      }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // With disposing true, owned components are released first. The finally block still runs
      // base.Dispose(true) after the return, or if DisposeComponents throws. With false, only
      // base.Dispose(false) runs and the components are left alone.
      if (disposing)
      {
        try
        {
          this.DisposeComponents();
          return;
        }
        finally
        {
          base.Dispose(true);
        }
      }
      base.Dispose(false);
    }

    private void DisposeComponents()
    {
      // Copies the field to a local so that the null check and the Dispose call act on the same
      // reference. A null container is skipped.
      System.ComponentModel.Container components = this.components;
      if (components != null)
        components.Dispose();
      GC.KeepAlive((object) this);
    }

    #region デザイナで生成されたコード
    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (ViewportCreateOfDrawingInitialPanel));
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.markLengthValueBox = new ValueBox();
      this.markArrowWValueBox = new ValueBox();
      this.textFormatSettingButton = new TextFormatSettingButton();
      this.markArrowLValueBox = new ValueBox();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.label4, "label4");
      this.label4.BackColor = SystemColors.ControlDark;
      this.label4.Name = "label4";
      componentResourceManager.ApplyResources((object) this.label3, "label3");
      this.label3.Name = "label3";
      componentResourceManager.ApplyResources((object) this.label2, "label2");
      this.label2.Name = "label2";
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.BackColor = SystemColors.ControlDark;
      this.label1.Name = "label1";
      componentResourceManager.ApplyResources((object) this.markLengthValueBox, "markLengthValueBox");
      this.markLengthValueBox.Name = "markLengthValueBox";
      this.markLengthValueBox.Style = ValueBoxStyle.ComboBox;
      this.markLengthValueBox.ValueType = ValleLia.Forms.Controls.ValueType.SelectedItemOrValueIfNotSelected;
      componentResourceManager.ApplyResources((object) this.markArrowWValueBox, "markArrowWValueBox");
      this.markArrowWValueBox.Name = "markArrowWValueBox";
      this.markArrowWValueBox.Style = ValueBoxStyle.ComboBox;
      this.markArrowWValueBox.ValueType = ValleLia.Forms.Controls.ValueType.SelectedItemOrValueIfNotSelected;
      componentResourceManager.ApplyResources((object) this.textFormatSettingButton, "textFormatSettingButton");
      this.textFormatSettingButton.ArchiBalloonATypeName = (string) null;
      this.textFormatSettingButton.ArchiBalloonTypeName = "Plane";
      this.textFormatSettingButton.ArchiBalloonXTypeName = "Plane";
      this.textFormatSettingButton.ArchiBalloonYTypeName = "Plane";
      this.textFormatSettingButton.EnabledBillboard = true;
      this.textFormatSettingButton.EnabledStandardScale = false;
      ((System.Windows.Forms.Control) this.textFormatSettingButton).Name = "textFormatSettingButton";
      this.textFormatSettingButton.VisibleHMargin = false;
      this.textFormatSettingButton.VisibleLnVacancy = false;
      this.textFormatSettingButton.VisibleVMargin = false;
      componentResourceManager.ApplyResources((object) this.markArrowLValueBox, "markArrowLValueBox");
      this.markArrowLValueBox.Name = "markArrowLValueBox";
      this.markArrowLValueBox.Style = ValueBoxStyle.ComboBox;
      this.markArrowLValueBox.ValueType = ValleLia.Forms.Controls.ValueType.SelectedItemOrValueIfNotSelected;
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.label4);
      this.Controls.Add((System.Windows.Forms.Control) this.label3);
      this.Controls.Add((System.Windows.Forms.Control) this.label2);
      this.Controls.Add((System.Windows.Forms.Control) this.label1);
      this.Controls.Add((System.Windows.Forms.Control) this.markLengthValueBox);
      this.Controls.Add((System.Windows.Forms.Control) this.markArrowWValueBox);
      this.Controls.Add((System.Windows.Forms.Control) this.textFormatSettingButton);
      this.Controls.Add((System.Windows.Forms.Control) this.markArrowLValueBox);
      this.Name = "ViewportCreateOfDrawingInitialPanel";
      this.ResumeLayout(false);
    }
    #endregion

    private EventHandler paramChanged;

    /// <summary>
    /// パラメータが変更されたときに発生するイベントです。
    /// </summary>
    public event EventHandler ParamChanged
    {
      // Synchronized locks on the instance, so concurrent add and remove calls cannot overwrite
      // each other's Delegate.Combine or Delegate.Remove result.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.paramChanged = (EventHandler) Delegate.Combine((Delegate) this.paramChanged, (Delegate) value);
        GC.KeepAlive((object) this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this.paramChanged = (EventHandler) Delegate.Remove((Delegate) this.paramChanged, (Delegate) value);
        GC.KeepAlive((object) this);
      }
    }

    [SpecialName]
    protected void raise_ParamChanged(object value0, EventArgs value1)
    {
      // Reads the field once into a local, so a handler removed on another thread between the null
      // check and Invoke cannot cause a null reference. With no subscribers, nothing happens.
      EventHandler eventHandler = this.paramChanged;
      if (eventHandler == null)
        return;
      eventHandler.Invoke(value0, value1);
    }

    /// <summary>
    /// マークの長さを取得/設定します。
    /// </summary>
    public double MarkLength
    {
      get
      {
        double valueDouble = this.markLengthValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return valueDouble;
      }
      set
      {
        this.markLengthValueBox.ValueDouble = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// マークの矢印の幅を取得/設定します。
    /// </summary>
    public double MarkArrowW
    {
      get
      {
        double valueDouble = this.markArrowWValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return valueDouble;
      }
      set
      {
        this.markArrowWValueBox.ValueDouble = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// マークの矢印の長さを取得/設定します。
    /// </summary>
    public double MarkArrowL
    {
      get
      {
        double valueDouble = this.markArrowLValueBox.ValueDouble;
        GC.KeepAlive((object) this);
        return valueDouble;
      }
      set
      {
        this.markArrowLValueBox.ValueDouble = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 文字書式設定を取得/設定します。
    /// </summary>
    public TextFormatSetting TextFormatSetting
    {
      get
      {
        TextFormatSetting textFormat = this.textFormatSettingButton.TextFormat;
        GC.KeepAlive((object) this);
        return textFormat;
      }
      set
      {
        this.textFormatSettingButton.TextFormat = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 文字のビルボード状態を設定します。
    /// </summary>
    public bool TextBillboard
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool billboard = this.textFormatSettingButton.Billboard;
        GC.KeepAlive((object) this);
        return billboard;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        this.textFormatSettingButton.Billboard = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 文字背景描画の状態を設定します。
    /// </summary>
    public bool TextBackground
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool background = this.textFormatSettingButton.Background;
        GC.KeepAlive((object) this);
        return background;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        this.textFormatSettingButton.Background = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 保存されていた値でパネルを初期化します。
    /// </summary>
    /// <param name="data">保存されていた値</param>
    public virtual void ImportSettings(LocalSettingsData data)
    {
      // Every key is this prefix plus a name, for example prefix + "MarkLength". ExportSettings
      // builds the same strings with nameof, so renaming a property would change the exported key
      // and break the round trip with the literals used here.
      string path = "Cmd.Drawing.ViewportCreateOfSectionPanel.";
      SettingsProvider databaseSettings1 = data.DatabaseSettings;
      string path1 = path + "MarkLength";
      // Passed to GetDouble as the fallback for the mark length, as 2.0 and 4.0 are below for
      // arrow width and arrow length.
      double defaultMarkLength = 10.0;
      double @double1 = databaseSettings1.GetDouble(path1, defaultMarkLength);
      this.MarkLength = @double1;
      SettingsProvider databaseSettings2 = data.DatabaseSettings;
      string path2 = path + "MarkArrowW";
      double defaultArrowWidth = 2.0;
      double double2 = databaseSettings2.GetDouble(path2, defaultArrowWidth);
      this.MarkArrowW = double2;
      SettingsProvider databaseSettings3 = data.DatabaseSettings;
      string path3 = path + "MarkArrowL";
      double defaultArrowLength = 4.0;
      double double3 = databaseSettings3.GetDouble(path3, defaultArrowLength);
      this.MarkArrowL = double3;
      SettingsProvider databaseSettings4 = data.DatabaseSettings;
      string path4 = path + "TextBillboard";
      // Billboard falls back to off and background to on. Each bool goes through an int of 1 or 0
      // and is compared with 0, which gives back the same value.
      int billboardOn =  databaseSettings4.GetBoolean(path4, false) ? 1 : 0;
      this.TextBillboard = billboardOn != 0;
      SettingsProvider databaseSettings5 = data.DatabaseSettings;
      string path5 = path + "TextBackground";
      int backgroundOn =  databaseSettings5.GetBoolean(path5, true) ? 1 : 0;
      this.TextBackground = backgroundOn != 0;
      TextFormatSetting textFormatSetting = new TextFormatSetting();
      // When Load returns false for the panel's own TextFormat keys, the format is loaded instead
      // from the application-wide SectionViewMark defaults in ValleLia.Application.Settings. The
      // result of that second Load is not checked.
      if (!textFormatSetting.Load(path + "TextFormat.", data.DatabaseSettings))
        textFormatSetting.Load("Default.TextFormatSettings.SectionViewMark.", ValleLia.Application.Settings);
      this.TextFormatSetting = textFormatSetting;
    }

    /// <summary>
    /// 設定パレット内のデータを指定された値に保存します。
    /// </summary>
    /// <param name="data">保存される値を格納するオブジェクト</param>
    /// <param name="status">ダイアログの状態</param>
    public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
    {
      string path = "Cmd.Drawing.ViewportCreateOfSectionPanel.";
      // Writes the same five keys ImportSettings reads, plus the text format under the
      // "TextFormat." sub-prefix. The status argument is not consulted.
      data.DatabaseSettings.set_Double(path + nameof (MarkLength), this.MarkLength);
      data.DatabaseSettings.set_Double(path + nameof (MarkArrowW), this.MarkArrowW);
      data.DatabaseSettings.set_Double(path + nameof (MarkArrowL), this.MarkArrowL);
      data.DatabaseSettings.set_Boolean(path + nameof (TextBillboard), this.TextBillboard);
      data.DatabaseSettings.set_Boolean(path + nameof (TextBackground), this.TextBackground);
      this.TextFormatSetting.Save(path + "TextFormat.", data.DatabaseSettings);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// パレットの表示を更新する。
    /// </summary>
    /// <param name="dialog">ローカル設定ダイアログ</param>
    public virtual void UpdatePanel(ILocalSettingsDialog dialog)
    {
      // Only stores the dialog reference; no control is refreshed here.
      this.parentDialog = dialog;
    }

    /// <summary>
    /// アクションメッセージ時の処理
    /// </summary>
    /// <param name="args"></param>
    public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
    {
    }
  }
}
