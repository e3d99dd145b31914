/*
 * Dialog for choosing a scale denominator from the ScaleDenominator value list and whether the
 * view should be resized by the new scale. Scale exposes the choice as a ratio. The checkbox state
 * is loaded from application parameters when the dialog is shown and saved when it closes with OK,
 * and a denominator below 1 keeps the dialog open.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 尺度変更指示ダイアログです。 
  /// </summary>
  public class ViewportScaleDialog : Form
  {
    private ComboBoxWithHeadline scaleComboBox;
    private Button okButton;
    private Button cancelButton;
    private CheckBox checkBoxReSizeViewByScale;
    private Container components = null;


    /// <summary>
    /// ViewportScaleDialogクラスのインスタンスを初期化します。
    /// </summary>
    public ViewportScaleDialog()
    {
      // If any construction step throws, the finally block disposes the half-built form; complete
      // is set only after all steps succeed.
      bool complete = false;
      try
      {
        //
        // Windows フォーム デザイナ サポートに必要です。
        //
        InitializeComponent();
        // Dpi対応のためDialogのFontを設定し適切なサイズに調整する
        DpiHelper.SetupDefaultFont(this);

        // 縮尺のコンボボックスの設定
        ValueList valueList = Application.ValueLists["ScaleDenominator"];
        // Without the ScaleDenominator list the combo box stays empty.
        if (valueList != null)
        {
          scaleComboBox.Items.AddRange(valueList.GetValueArray());
        }

        GC.KeepAlive(this);

        complete = true;
      }
      finally
      {
        if (complete == false)
        {
          base.Dispose(true);
        }
      }
    }


    #region disposeメソッド

    /// <summary>
    /// 使用中のリソースを解放します。
    /// </summary>
    /// <param name="disposing">マネージ リソースを解放する場合は true</param>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Designer components are disposed first; base disposal runs in finally even if that throws.
      if (disposing)
      {
        try
        {
          DisposeComponents();
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(false);
      }
    }

    private void DisposeComponents()
    {

      Container container = components;
      if (container != null)
      {
        container.Dispose();
      }
      GC.KeepAlive(this);
    }


    /// <summary>
    /// Windows フォーム デザイナのサポートに必要なメソッドです。
    /// </summary>
    private void InitializeComponent()
    {
      var componentResourceManager = new ComponentResourceManager(typeof(ViewportScaleDialog));
      scaleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      okButton = new System.Windows.Forms.Button();
      cancelButton = new System.Windows.Forms.Button();
      this.checkBoxReSizeViewByScale = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // scaleComboBox
      // 
      componentResourceManager.ApplyResources(this.scaleComboBox, "scaleComboBox");
      this.scaleComboBox.Name = "scaleComboBox";
      this.scaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
      this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
      // 
      // okButton
      // 
      componentResourceManager.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // cancelButton
      // 
      componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // checkBoxReSizeViewByScale
      // 
      componentResourceManager.ApplyResources(this.checkBoxReSizeViewByScale, "checkBoxReSizeViewByScale");
      this.checkBoxReSizeViewByScale.Name = "checkBoxReSizeViewByScale";
      this.checkBoxReSizeViewByScale.UseVisualStyleBackColor = true;
      // 
      // ViewportScaleDialog
      // 
      componentResourceManager.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.checkBoxReSizeViewByScale);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.scaleComboBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ViewportScaleDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion


    /// <summary>
    /// 尺度変更比率のプロパティです。
    /// </summary>
    public double Scale
    {
      get
      {
        // 比率を計算する
        double scale = scaleComboBox.ValueDouble;
        // Returns the reciprocal of the chosen denominator, e.g. 100 gives 0.01; a denominator of
        // 0 yields 0 rather than a division by zero.
        if (scale == 0.0)
        {
          GC.KeepAlive(this);
          return 0.0;
        }

        // 比率を返す
        return 1.0 / scale;
      }
      set
      {
        // Turns a ratio back into a rounded denominator, e.g. 0.02 gives 50; a ratio of 0 leaves
        // the selection unchanged.
        if (value != 0.0)
        {
          scaleComboBox.ValueDouble = Calc.Round(1.0 / value);
          GC.KeepAlive(this);
        }
      }
    }


    /// <summary>
    /// 尺度変更指示ダイアログのフォーム起動時の表示範囲をズームするかどうかを表す値のプロパティです。
    /// </summary>
    public bool ReSizeViewByScale
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        bool okay = checkBoxReSizeViewByScale.Checked;

        GC.KeepAlive(this);
        return okay;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        checkBoxReSizeViewByScale.Checked = value;

        GC.KeepAlive(this);
      }
    }


    protected override void OnShown(EventArgs e)
    {
      AcquireParameters();
    }


    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      // On OK the checkbox state is saved before validation, so it is stored even when the scale
      // is rejected. A denominator below 1 shows an error and cancels closing.
      if (DialogResult == DialogResult.OK)
      {
        // フォームの値を更新 
        UpdateParameters();

        if (scaleComboBox.ValueDouble < 1)
        {
          ValleLia.Application.MessageBox.ShowError("縮尺に1未満の数値は指定できません", Text);
          e.Cancel = true;
        }
      }

      GC.KeepAlive(this);
    }



    /// <summary>
    /// パラメータをフォームに反映します。
    /// </summary>
    private void AcquireParameters()
    {
      // The key is "ViewportScaleDialog.ReSizeViewByScale" with default false, the same key
      // UpdateParameters writes.
      const string prefix = "ViewportScaleDialog.";

      ReSizeViewByScale = Parameters.GetBoolean(prefix + nameof(ReSizeViewByScale), false);

      GC.KeepAlive(this);
    }


    /// <summary>
    /// フォームの値をパラメータに反映します。
    /// </summary>
    private void UpdateParameters()
    {
      const string prefix = "ViewportScaleDialog.";

      Parameters.set_Boolean(prefix + nameof(ReSizeViewByScale),
        ReSizeViewByScale);

      GC.KeepAlive(this);
    }
  }
}
