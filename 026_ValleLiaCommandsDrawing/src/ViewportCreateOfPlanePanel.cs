/*
 * Lets the user choose between creating a new viewport and copying an existing one, with a name
 * box and a scale combo. The name box shows one of two stored names, newViewName or
 * selectViewName, depending on the new/copy radio buttons. The radio handler swaps between them
 * and allows editing only in new mode. The scale combo holds a denominator, which is persisted
 * through Application.Parameters, exposed as its reciprocal, and raises ScaleChanged on each value
 * change. Print settings given to ImportPrintSetting are kept and pushed into the linked
 * ViewportPrintPanel when copy mode is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// 図面ビューポート作成コマンドの設定パレットです。
  /// </summary>
  public class ViewportCreateOfPlanePanel : System.Windows.Forms.UserControl, ICommandChildPanel
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.RadioButton copyRadioButton;
    private System.Windows.Forms.RadioButton newRadioButton;
    private ValueBox scaleComboBox;
    private ValueBox nameTextBox;
    private System.ComponentModel.Container components;
    private string selectViewName;
    private string newViewName;
    private ViewportPrintPanel panelPrint;
    private SettingsProvider databaseSetting;
    private bool isSelectView;

  
    /// <summary>
    /// ビューポート作成設定パレットのインスタンスを初期化します。
    /// </summary>
    public ViewportCreateOfPlanePanel(List<string> viewportNames)
    {
      // Set only at the end, so any failure while building or filling the lists disposes the
      // partly built control in the finally block.
      bool initialized = false;
      try
      {
        this.InitializeComponent();
        ValleLia.Application.DpiHelper.SetupDefaultFont((System.Windows.Forms.ContainerControl) this);
        ((System.Windows.Forms.Control) this).Text = "設定";
        // The scale list is filled only when the application defines a ScaleDenominator value
        // list; otherwise the combo starts with no items.
        ValueList valueList = ValleLia.Application.ValueLists["ScaleDenominator"];
        if (valueList != null)
          this.scaleComboBox.Items.AddRange((ICollection) valueList.GetValueArray());
        this.nameTextBox.Items.Clear();
        // The placeholder must stay the first item and must match the literal compared in
        // NameTextBox_SelectedIndexChanged, which turns selecting it into an empty name. The
        // existing viewport names follow it.
        this.nameTextBox.Items.Add((object) "(レイアウト名と同じ)");
        this.nameTextBox.Items.AddRange((ICollection) viewportNames);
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
      // Component disposal runs first, and the finally block makes sure base.Dispose(true) runs
      // even when the try returns or DisposeComponents throws.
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
      System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof (ViewportCreateOfPlanePanel));
      this.label1 = new System.Windows.Forms.Label();
      this.copyRadioButton = new System.Windows.Forms.RadioButton();
      this.newRadioButton = new System.Windows.Forms.RadioButton();
      this.scaleComboBox = new ValueBox();
      this.nameTextBox = new ValueBox();
      this.SuspendLayout();
      componentResourceManager.ApplyResources((object) this.label1, "label1");
      this.label1.BackColor = SystemColors.ControlText;
      this.label1.Name = "label1";
      componentResourceManager.ApplyResources((object) this.copyRadioButton, "copyRadioButton");
      this.copyRadioButton.Name = "copyRadioButton";
      this.copyRadioButton.UseVisualStyleBackColor = true;
      componentResourceManager.ApplyResources((object) this.newRadioButton, "newRadioButton");
      this.newRadioButton.Checked = true;
      this.newRadioButton.Name = "newRadioButton";
      this.newRadioButton.TabStop = true;
      this.newRadioButton.UseVisualStyleBackColor = true;
      this.newRadioButton.CheckedChanged += new System.EventHandler(this.NewRadioButton_CheckedChanged);
      componentResourceManager.ApplyResources((object) this.scaleComboBox, "scaleComboBox");
      this.scaleComboBox.Name = "scaleComboBox";
      this.scaleComboBox.Style = ValueBoxStyle.ComboBox;
      this.scaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.SelectedItemOrValueIfNotSelected;
      this.scaleComboBox.ValueChanged += new System.EventHandler(this.ScaleComboBox_TextChanged);
      componentResourceManager.ApplyResources((object) this.nameTextBox, "nameTextBox");
      this.nameTextBox.EmptyValueDispleyGrayText = true;
      this.nameTextBox.Name = "nameTextBox";
      this.nameTextBox.Style = ValueBoxStyle.ComboBox;
      this.nameTextBox.SelectedIndexChanged += new System.EventHandler(this.NameTextBox_SelectedIndexChanged);
      componentResourceManager.ApplyResources((object) this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add((System.Windows.Forms.Control) this.nameTextBox);
      this.Controls.Add((System.Windows.Forms.Control) this.scaleComboBox);
      this.Controls.Add((System.Windows.Forms.Control) this.label1);
      this.Controls.Add((System.Windows.Forms.Control) this.copyRadioButton);
      this.Controls.Add((System.Windows.Forms.Control) this.newRadioButton);
      this.Name = "ViewportCreateOfPlanePanel";
      this.ResumeLayout(false);
    }
    #endregion

    private EventHandler scaleChanged;

    /// <summary>
    /// 縮尺が変更されたときに発生するイベントです。
    /// </summary>
    public event EventHandler ScaleChanged
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        this.scaleChanged = (EventHandler) Delegate.Combine((Delegate) this.scaleChanged, (Delegate) value);
        GC.KeepAlive((object) this);
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        this.scaleChanged = (EventHandler) Delegate.Remove((Delegate) this.scaleChanged, (Delegate) value);
        GC.KeepAlive((object) this);
      }
    }

    [SpecialName]
    protected void raise_ScaleChanged(object value0, EventArgs value1)
    {
      // The local copy keeps the handler list from becoming null between the check and the call.
      EventHandler eventHandler = this.scaleChanged;
      if (eventHandler == null)
        return;
      eventHandler.Invoke(value0, value1);
    }

    /// <summary>
    /// 既存ビューポート名を取得/設定します。
    /// </summary>
    public string SelectViewName
    {
      get
      {
        return this.selectViewName;
      }
      set
      {
        this.selectViewName = value;
        // The box follows this name only while copy mode is selected. In new mode the value is
        // just stored and appears when the user switches modes.
        if (!this.NewMode)
          this.nameTextBox.Value = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 新規ビューポート名を取得/設定します。
    /// </summary>
    public string NewViewName
    {
      get
      {
        return this.newViewName;
      }
      set
      {
        this.newViewName = value;
        // Works like SelectViewName in reverse: the name is shown at once only in new mode.
        if (this.NewMode)
          this.nameTextBox.Value = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 新規モードか否かの値を取得します。
    /// </summary>
    public bool NewMode
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        // The designer checks newRadioButton, so the panel starts in new mode.
        bool isChecked = this.newRadioButton.Checked;
        GC.KeepAlive((object) this);
        return isChecked;
      }
    }

    /// <summary>
    /// ビューポート名を取得/設定します。
    /// </summary>
    public string ViewName
    {
      get
      {
        // Returns whatever the box holds: a typed name, a selected existing name, or an empty
        // string after the placeholder was chosen.
        string text = this.nameTextBox.Value;
        GC.KeepAlive((object) this);
        return text;
      }
      set
      {
        this.nameTextBox.Value = value;
        GC.KeepAlive((object) this);
      }
    }

    /// <summary>
    /// 縮尺を取得します。
    /// </summary>
    public double Scale
    {
      get
      {
        double valueDouble = this.scaleComboBox.ValueDouble;
        // The combo holds a denominator, so 20 gives 1.0 / 20 = 0.05. A zero denominator returns 0
        // instead of dividing.
        if (valueDouble == 0.0)
        {
          GC.KeepAlive((object) this);
          return 0.0;
        }
        return 1.0 / valueDouble;
      }
    }

    /// <summary>
    /// 印刷レイアウトの参照パネルの値を設定します
    /// </summary>
    public ViewportPrintPanel PanelPrint
    {
      get
      {
        return this.panelPrint;
      }
      set
      {
        this.panelPrint = value;
      }
    }

    /// <summary>
    /// ビューポート一覧から設定している場合 TRUE
    /// </summary>
    public bool IsSelectView
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.isSelectView;
      }
      [param: MarshalAs(UnmanagedType.U1)]
      set
      {
        this.isSelectView = value;
      }
    }

    /// <summary>
    /// ユーザ変数から設定値を取得します。
    /// </summary>
    public virtual void AcquireParameters()
    {
      string path = "Cmd.Drawing.ViewportCreateOfPlanePanel.Scale";
      // Restores the denominator itself, not the reciprocal that Scale returns. 20 is the fallback
      // passed to GetDouble, which Scale then reports as 0.05.
      this.scaleComboBox.ValueDouble = ValleLia.Application.Parameters.GetDouble(path, 20.0);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// ユーザ変数に設定値を格納します。
    /// </summary>
    public virtual void UpdateParameters()
    {
      ValleLia.Application.Parameters.set_Double("Cmd.Drawing.ViewportCreateOfPlanePanel.Scale", this.scaleComboBox.ValueDouble);
      GC.KeepAlive((object) this);
    }

    public void ImportPrintSetting(SettingsProvider databaseSetting)
    {
      // Keeps the Clone result so that later switches to copy mode can re-import it. In copy mode
      // it is applied to the print panel at once; a null panelPrint skips that step.
      this.databaseSetting = databaseSetting.Clone();
      if (!this.NewMode)
        this.panelPrint?.Import(this.databaseSetting);
      GC.KeepAlive((object) this);
    }

    private void NewRadioButton_CheckedChanged(object sender, EventArgs e)
    {
      // The name can be edited only for a new viewport. In copy mode the box shows the stored
      // selectViewName and is disabled.
      this.nameTextBox.Enabled = this.NewMode;
      if (this.NewMode)
      {
        this.nameTextBox.Value = this.newViewName;
      }
      else
      {
        this.nameTextBox.Value = this.selectViewName;
        // Print settings are re-imported only when the name came from the viewport list, a panel
        // is linked and ImportPrintSetting has stored settings. Switching back to new mode does
        // not undo them.
        if (this.isSelectView)
        {
          ViewportPrintPanel panelPrint = this.panelPrint;
          if (panelPrint != null)
          {
            SettingsProvider databaseSetting = this.databaseSetting;
            if (databaseSetting != null)
              panelPrint.Import(databaseSetting);
          }
        }
      }
      GC.KeepAlive((object) this);
    }

    private void ScaleComboBox_TextChanged(object sender, EventArgs e)
    {
      // Wired to the combo's ValueChanged event, not TextChanged. Subscribers receive this panel
      // as sender along with the original event args.
      this.raise_ScaleChanged((object) this, e);
    }

    private void NameTextBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Choosing the placeholder clears the box to an empty string, so ViewName returns "", and
      // focus moves back to the active drawing panel.
      if (this.nameTextBox.Value == "(レイアウト名と同じ)")
      {
        this.nameTextBox.Value = "";
        ValleLia.Application.MainForm.FocusToActiveDrawingPanel(false);
      }
      GC.KeepAlive((object) this);
    }
  }
}
