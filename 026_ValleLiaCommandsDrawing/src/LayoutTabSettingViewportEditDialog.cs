/*
 * A modal WinForms dialog that edits a layout viewport's name, scale and center point, plus two
 * print options: frame printing and name printing. The caller sets the properties before showing
 * it. On Shown, the two print boxes are loaded from a SettingsProvider that the constructor
 * creates, and the detail buttons open sub-dialogs that read and write that same provider. Closing
 * with OK checks the scale and the name and can keep the dialog open. After closing, any non-null
 * print choice is written back to the provider. Booleans pass through the "BooleanDoCancel" value
 * list, which maps display names to value strings, and an empty box stands for null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// レイアウトのビューポートを編集するダイアログ
  /// </summary>
  public class LayoutTabSettingViewportEditDialog : Form
  {
    #region インスタンス変数
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private ValleLia.Forms.Controls.ValueBox viewportNameValueBox;
    private ValleLia.Forms.Controls.ValueBox viewportScaleValueBox;
    private ValleLia.Forms.Controls.ValueBox viewportCenterPosValueBox;
    private ValleLia.Forms.Controls.ValueBox framePrintValueBox;
    private ValleLia.Forms.Controls.ValueBox viewportNamePrintValueBox;
    private ValleLia.Forms.Controls.FlatButton framePrintButton;
    private ValleLia.Forms.Controls.FlatButton viewportNamePrintButton;

    /// <summary> 
    /// 必要なデザイナ変数です。
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// View の中心座標
    /// </summary>
    private DuplicatePoint centerPoint;

    /// <summary>
    /// 縮尺が０を指定できないフラグ
    /// </summary>
    private bool noSelectDifferentViewsScale = false;

    /// <summary>
    ///  する／しないの選択肢のValueList
    /// </summary>
    private ValueList booleanDoCancelValueList;

    /// <summary>
    /// ビューポートの印刷設定情報
    /// </summary>
    private SettingsProvider printSetting = null;
    #endregion インスタンス変数

    #region コンストラクタ
    /// <summary>
    /// ダイアログを初期化
    /// </summary>
    public LayoutTabSettingViewportEditDialog()
    {
      // This must run first, because the lines below fill the item lists of the controls it
      // creates.
      InitializeComponent();

      DpiHelper.SetupDefaultFont(this);

      // サイズ変更できないように修正（標準ではサイズ変更出来るが、
      // サイズを変更した場合、コントロールの自動サイズ変更が機能しない為とりあえず無効に設定）
      this.FormBorderStyle = FormBorderStyle.FixedDialog;

      // 縮尺の候補を追加
      ValueList list = Application.ValueLists["ScaleDenominator"];
      // Candidates from the "ScaleDenominator" list fill the scale drop-down; the designer gives
      // the box the DropDown style.
      this.viewportScaleValueBox.Items.AddRange(list.ToArray());
      string name = "BooleanDoCancel";
      booleanDoCancelValueList = Application.ValueLists[name];
      // Without this list, the print boxes stay empty, and GetBoolean, SetBoolean and
      // EnableDetailButton all do nothing, so both print properties read as null.
      if (booleanDoCancelValueList != null)
      {
        // フレーム印刷をValueBoxから出来る様にマネージャーから取得
        this.framePrintValueBox.Items.AddRange(booleanDoCancelValueList.GetNameArray());
        // 名称印刷を出来る様にマネージャーから取得
        this.viewportNamePrintValueBox.Items.AddRange(booleanDoCancelValueList.GetNameArray());
      }
      // Each dialog instance gets its own provider, built with the current device DPI;
      // PrintSetting exposes it so the caller can read what was stored.
      printSetting = new SettingsProvider(DpiHelper.DeviceDpi);
    }
    #endregion コンストラクタ

    #region Windows フォーム デザイナにより生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutTabSettingViewportEditDialog));
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.viewportScaleValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.viewportNameValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.viewportCenterPosValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.framePrintValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.viewportNamePrintValueBox = new ValleLia.Forms.Controls.ValueBox();
      this.framePrintButton = new ValleLia.Forms.Controls.FlatButton();
      this.viewportNamePrintButton = new ValleLia.Forms.Controls.FlatButton();
      this.SuspendLayout();
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // viewportScaleValueBox
      // 
      resources.ApplyResources(this.viewportScaleValueBox, "viewportScaleValueBox");
      this.viewportScaleValueBox.Name = "viewportScaleValueBox";
      this.viewportScaleValueBox.Style = ValueBoxStyle.DropDown;
      this.viewportScaleValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // viewportNameValueBox
      // 
      resources.ApplyResources(this.viewportNameValueBox, "viewportNameValueBox");
      this.viewportNameValueBox.Name = "viewportNameValueBox";
      this.viewportNameValueBox.Style = ValueBoxStyle.DropDown;
      // 
      // viewportCenterPosValueBox
      // 
      resources.ApplyResources(this.viewportCenterPosValueBox, "viewportCenterPosValueBox");
      this.viewportCenterPosValueBox.Name = "viewportCenterPosValueBox";
      this.viewportCenterPosValueBox.OwnerDropDown = true;
      this.viewportCenterPosValueBox.Style = ValueBoxStyle.DropDownList;
      this.viewportCenterPosValueBox.DropDown += new System.EventHandler(this.ViewportCenterPosValueBox_DropDown);
      // 
      // framePrintValueBox
      // 
      resources.ApplyResources(this.framePrintValueBox, "framePrintValueBox");
      this.framePrintValueBox.Name = "framePrintValueBox";
      this.framePrintValueBox.Style = ValueBoxStyle.DropDownList;
      this.framePrintValueBox.ValueChanged += new System.EventHandler(this.FramePrintValueBox_ValueChanged);
      // 
      // viewportNamePrintValueBox
      // 
      resources.ApplyResources(this.viewportNamePrintValueBox, "viewportNamePrintValueBox");
      this.viewportNamePrintValueBox.Name = "viewportNamePrintValueBox";
      this.viewportNamePrintValueBox.Style = ValueBoxStyle.DropDownList;
      this.viewportNamePrintValueBox.ValueChanged += new System.EventHandler(this.ViewportNamePrintValueBox_ValueChanged);
      // 
      // framePrintButton
      // 
      resources.ApplyResources(this.framePrintButton, "framePrintButton");
      this.framePrintButton.FlatStyle = false;
      this.framePrintButton.Name = "framePrintButton";
      this.framePrintButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.framePrintButton.ButtonClick += new System.EventHandler(this.FramePrintButton_ButtonClick);
      // 
      // viewportNamePrintButton
      // 
      resources.ApplyResources(this.viewportNamePrintButton, "viewportNamePrintButton");
      this.viewportNamePrintButton.FlatStyle = false;
      this.viewportNamePrintButton.Name = "viewportNamePrintButton";
      this.viewportNamePrintButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
      this.viewportNamePrintButton.ButtonClick += new System.EventHandler(this.ViewportNamePrintButton_ButtonClick);
      // 
      // LayoutTabSettingViewportEditDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.viewportNamePrintButton);
      this.Controls.Add(this.framePrintButton);
      this.Controls.Add(this.viewportNamePrintValueBox);
      this.Controls.Add(this.framePrintValueBox);
      this.Controls.Add(this.viewportCenterPosValueBox);
      this.Controls.Add(this.viewportScaleValueBox);
      this.Controls.Add(this.viewportNameValueBox);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "LayoutTabSettingViewportEditDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }
    #endregion Windows フォーム デザイナにより生成されたコード

    #region プロパティ
    /// <summary>
    /// ビューの名前
    /// </summary>
    public string ViewName
    {
      get { return this.viewportNameValueBox.Value; }
      set { this.viewportNameValueBox.Value = value; }
    }

    /// <summary>
    /// View の縮尺
    /// </summary>
    public double ViewScale
    {
      get { return this.viewportScaleValueBox.ValueDouble; }
      set
      {
        // Only a positive scale arms the check in OnFormClosing. Assigning 0 or a negative value
        // leaves the flag as it was, and nothing here resets it to false.
        if (value > 0d)
        {
          this.noSelectDifferentViewsScale = true;
        }
        this.viewportScaleValueBox.ValueDouble = value;
      }
    }

    /// <summary>
    /// View の中心座標
    /// </summary>
    public DuplicatePoint CenterPoint
    {
      get { return this.centerPoint; }
      set
      {
        // The setter needs a non-null point, because it calls ToString on it to fill the box.
        this.centerPoint = value;
        // 値ボックスに座標設定
        this.viewportCenterPosValueBox.Value = value.ToString();
      }
    }

    /// <summary>
    /// View のフレーム印刷設定
    /// </summary>
    public bool? FramePrint
    {
      get
      {
        // Null here means the box holds no choice that maps to a value.
        return GetBoolean(this.framePrintValueBox);
      }
      set
      {
        SetBoolean(this.framePrintValueBox, value);
      }
    }

    /// <summary>
    /// View の名称印刷の設定
    /// </summary>
    public bool? EnableViewportNamePrint
    {
      get
      {
        return GetBoolean(this.viewportNamePrintValueBox);
      }
      set
      {
        SetBoolean(this.viewportNamePrintValueBox, value);
      }
    }

    /// <summary>
    /// ビューポートの初期印刷用設定情報
    /// </summary>
    public SettingsProvider PrintSetting
    {
      // Read-only; OnFormClosed writes the final print choices into it, so read it after the
      // dialog has closed.
      get { return this.printSetting; }
    }
    #endregion プロパティ

    #region メソッド
    /// <summary>
    /// ビューポートの名前を追加
    /// </summary>
    /// <param name="viewportNames"></param>
    public void SetViewportNameValueBox(StringCollection viewportNames)
    {
      // Names are appended, not replaced, so calling this twice lists each name twice.
      this.viewportNameValueBox.Items.AddRange(viewportNames);
    }

    /// <summary>
    /// 印刷のコントロール更新
    /// </summary>
    void UpdatePrintControls()
    {
      string key;

      key = "PrintSettingViewPort.EnablePrint";
      // When IsExistsEmptyValue reports the key, the box is cleared to the empty (null) choice.
      // Otherwise the stored boolean is shown, with false as the default.
      if (PrintSetting.IsExistsEmptyValue(key))
      {
        this.FramePrint = null;
      }
      else
      {
        this.FramePrint = PrintSetting.GetBoolean(key, false);
      }

      key = "PrintSettingViewPort.EnableViewportNamePrint";
      if (PrintSetting.IsExistsEmptyValue(key))
      {
        this.EnableViewportNamePrint = null;
      }
      else
      {
        this.EnableViewportNamePrint = PrintSetting.GetBoolean(key, false);
      }
    }

    /// <summary>
    /// Looks up the value string for the name shown in the box. A value that converts to false
    /// disables the detail button, and an empty value leaves it enabled. If the list is missing,
    /// the button is left as it is.
    /// </summary>
    void EnableDetailButton(ValleLia.Forms.Controls.ValueBox valueBox, ValleLia.Forms.Controls.FlatButton button)
    {
      if (booleanDoCancelValueList != null)
      {
        string value = booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
        if (!string.IsNullOrEmpty(value))
        {
          button.Enabled = StringConvert.ToBoolean(value);
        }
        else
        {
          button.Enabled = true;
        }
      }
    }

    /// <summary>
    /// Returns null when the list is missing or when the shown name maps to a null or empty value,
    /// as with an empty box.
    /// </summary>
    bool? GetBoolean(ValleLia.Forms.Controls.ValueBox valueBox)
    {
      if (booleanDoCancelValueList != null)
      {
        string value = booleanDoCancelValueList.get_ValueOfName(valueBox.Value);
        if (!string.IsNullOrEmpty(value))
        {
          return StringConvert.ToBoolean(value);
        }
      }    
      return null;
    }

    void SetBoolean(ValleLia.Forms.Controls.ValueBox valueBox, bool? value)
    {
      if (booleanDoCancelValueList != null)
      {
        if (value != null)
        {
          // bool.ToString gives "True" or "False", so the list's values must match those strings
          // for a display name to be found.
          valueBox.Value = booleanDoCancelValueList.get_NameOfValue(value.Value.ToString());
        }
        else
        {
          // Null is written as empty text, which GetBoolean reads back as null.
          valueBox.Value = "";
        }
      }
    }
    #endregion メソッド

    #region イベント
    /// <summary>
    /// 表示時に読込メソッドを呼び出す
    /// </summary>
    /// <param name="e"></param>
    protected override void OnShown(EventArgs e)
    {
      // This runs after the caller has set the properties, so the stored settings overwrite any
      // FramePrint or EnableViewportNamePrint value given before showing.
      base.OnShown(e);
      //更新
      UpdatePrintControls();
    }

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (components != null)
          {
            components.Dispose();
          }
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// ダイアログ終了
    /// </summary>
    /// <param name="e"></param>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);

      // 追加指定でこのダイアログをキャンセルする事があるのでチェックを追加
      if (this.DialogResult == DialogResult.OK)
      {
        // 縮尺に０以下の数値を認めない
        if (this.noSelectDifferentViewsScale && this.viewportScaleValueBox.ValueDouble <= 0d)
        {
          // The scale check applies only after ViewScale was set to a positive value. For example,
          // a start of 100 followed by an entry of 0 shows this warning, and e.Cancel keeps the
          // dialog open.
          Application.MessageBox.ShowWarning("縮尺に0以下の数値は指定できません", this.Text);
          // キャンセルする
          e.Cancel = true;
        }
        // ビュー名の中に ','が入っている場合は取消
        else if (this.viewportNameValueBox.Value.IndexOf(',') >= 0)
        {
          // This is reached only when the scale check passed, so at most one warning appears per
          // attempt; a name such as "A,B" blocks the close.
          Application.MessageBox.ShowWarning("ビューの名前に','は使用できません", this.Text);
          // キャンセルする
          e.Cancel = true;
        }
      }
    }

    /// <summary>
    /// ダイアログを閉じたら印刷情報の保存
    /// </summary>
    /// <param name="e"></param>
    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // OnFormClosed runs for every result, Cancel included, so the current print choices are
      // saved either way. A null choice leaves its key untouched.
      base.OnFormClosed(e);
      string key;
      //印刷設定
      bool? enablePrint = this.FramePrint;
      if (enablePrint != null)
      {
        key = "PrintSettingViewPort.EnablePrint";
        this.PrintSetting.set_Boolean(key, enablePrint.Value);
      }

      //印刷設定
      bool? enableViewportNamePrint = this.EnableViewportNamePrint;
      if (enableViewportNamePrint != null)
      {
        key = "PrintSettingViewPort.EnableViewportNamePrint";
        this.PrintSetting.set_Boolean(key, enableViewportNamePrint.Value);
      }
    }

    /// <summary>
    /// 中心座標のドロップダウン開始
    /// </summary>
    private void ViewportCenterPosValueBox_DropDown(object sender, EventArgs e)
    {
      // 座標入力のドロップダウンを表示
      DropDownFormPoint dropForm = new DropDownFormPoint();
      // EnabledEmpty lets the drop-down accept an empty entry. The box bounds are converted to
      // screen coordinates so the drop form can be placed against the box.
      dropForm.EnabledEmpty = true;
      Rectangle bounds = viewportCenterPosValueBox.BoxBounds;
      bounds = viewportCenterPosValueBox.RectangleToScreen(bounds);
      // The drop form passes the entered text to this callback, which parses it into centerPoint.
      ValleLia.Forms.ValueChangedEventHandler onValueChange = new ValleLia.Forms.ValueChangedEventHandler(DropDownFormPoint_ValueChanged);
      dropForm.SetCellDataForEmpty(bounds, viewportCenterPosValueBox.Value, onValueChange);
      dropForm.Show(viewportCenterPosValueBox);
    }

    /// <summary>
    /// ドロップダウンの値変更時
    /// </summary>
    /// <param name="value"></param>
    private void DropDownFormPoint_ValueChanged(string value)
    {
      // The point is created on demand, so the drop-down works even if CenterPoint was never
      // assigned.
      if (centerPoint == null)
      {
        centerPoint = new DuplicatePoint();
      }
      // The box is refreshed from the point only when parsing succeeds, so rejected text never
      // reaches the box.
      if (centerPoint.TryParseAndUpdate(value))
      {
        viewportCenterPosValueBox.Value = centerPoint.ToString();
      }
    }

    /// <summary>
    /// 枠の印刷設定をダイアログで表示する
    /// </summary>
    /// <param name="sender">FramePrintButton</param>
    /// <param name="e">EventArgs</param>
    void FramePrintButton_ButtonClick(object sender, System.EventArgs e)
    {
      // 枠の印刷詳細設定
      FlamePrintDetailDialog dialog = new FlamePrintDetailDialog();

      // 印刷設定からダイアログに格納
      dialog.Load(this.PrintSetting);

      // ダイアログが開いてＯＫが押された場合は、ダイアログから印刷設定に格納
      if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
      {
        // ダイアログから印刷設定に格納
        dialog.Save(this.PrintSetting);
      }
    }

    /// <summary>
    /// 名称印刷設定
    /// </summary>
    /// <param name="sender">ViewportNamePrintButton</param>
    /// <param name="e">EventArgs</param>
    void ViewportNamePrintButton_ButtonClick(object sender, System.EventArgs e)
    {
      // 名称印刷の印刷詳細設定
      ViewportNamePrintDetailDialog dialog = new ViewportNamePrintDetailDialog();

      // 印刷設定から viewportNamePrintDetailDialog に格納 
      dialog.Load(this.PrintSetting);

      // ダイアログが開いてＯＫが押された場合は、viewportNamePrintDetailDialog から印刷設定に格納
      if (Application.ModalDialog.Show(dialog) == DialogResult.OK)
      {
        // viewportNamePrintDetailDialog から印刷設定に格納
        dialog.Save(this.PrintSetting);
      }
    }

    /// <summary>
    /// 枠の印刷設定のボタンの有効変更
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void FramePrintValueBox_ValueChanged(object sender, System.EventArgs e)
    {
      // The frame detail button follows the chosen option: disabled for a false value, enabled
      // otherwise. Its sub-dialog saves into the same PrintSetting that OnFormClosed updates
      // later.
      EnableDetailButton(framePrintValueBox, framePrintButton);
    }

    /// <summary>
    /// 名称印刷の印刷設定のボタンの有効変更
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void ViewportNamePrintValueBox_ValueChanged(object sender, System.EventArgs e)
    {
      // Same rule for the name-print detail button; its sub-dialog also shares PrintSetting with
      // this dialog.
      EnableDetailButton(viewportNamePrintValueBox, viewportNamePrintButton);
    }
    #endregion イベント
  }
}
