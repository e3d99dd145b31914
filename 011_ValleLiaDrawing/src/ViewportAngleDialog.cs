/*
 * Lets the user edit a viewport's direction and elevation as double values in two combo-style
 * value boxes, with preset choices taken from application value lists. Callers set Direction and
 * Elevation before showing the dialog and read them back after OK. MoveFocusByEnterKey gives the
 * Enter-key focus order, direction first and then elevation.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
  /// <summary>
  /// ViewportAngleDialog の概要の説明です。
  /// </summary>
  public class ViewportAngleDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
  {
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private Button cancelButton;
    private Button okButton;
    private ValueBox elevationComboBox;
    private ValueBox directionComboBox;

    private System.ComponentModel.Container components = null;

    public ViewportAngleDialog()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();

      // This runs after InitializeComponent, so it replaces the None border that the designer code
      // sets.
      FormBorderStyle = FormBorderStyle.FixedDialog;

      // このフォームは SystemFont(ValleLia.Windows.Forms.DPI_Helper.InitialFont) で設計されています。
      Application.DpiHelper.SetupDefaultFont(this);
      ValueList list;
      // If this list is not registered, the direction box gets no preset items, and the same holds
      // for the elevation list below.
      list = Application.ValueLists["SmallAngle"];
      if(list != null)
      {
        directionComboBox.Items.AddRange(list.GetValueArray());
      }
      list = Application.ValueLists["SmallAngle180"];
      if(list != null)
      {
        elevationComboBox.Items.AddRange(list.GetValueArray());
      }

      // Keeps the form reachable until the end of the constructor; the members below end with the
      // same call.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// 使用されているすべてのリソースをクリーンアップします。
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // The finally block makes base.Dispose run even when disposing the components throws.
        try
        {
          if(components != null)
          {
            components.Dispose();
          }
        }
        finally
        {
          base.Dispose( disposing );
        }
      }
      else base.Dispose(disposing);
    }

    #region Windows フォーム デザイナで生成されたコード
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。
    /// このメソッドの内容をコード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportAngleDialog));
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.elevationComboBox = new ValleLia.Forms.Controls.ValueBox();
      this.directionComboBox = new ValleLia.Forms.Controls.ValueBox();
      this.SuspendLayout();
      // 
      // cancelButton
      // 
      resources.ApplyResources(this.cancelButton, "cancelButton");
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.UseVisualStyleBackColor = true;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      // 
      // elevationComboBox
      // 
      resources.ApplyResources(this.elevationComboBox, "elevationComboBox");
      this.elevationComboBox.Name = "elevationComboBox";
      this.elevationComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.elevationComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // directionComboBox
      // 
      resources.ApplyResources(this.directionComboBox, "directionComboBox");
      this.directionComboBox.Name = "directionComboBox";
      this.directionComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.ComboBox;
      this.directionComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // ViewportAngleDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.elevationComboBox);
      this.Controls.Add(this.directionComboBox);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ViewportAngleDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }
    #endregion

    public double Direction
    {
      get
      {
        // Passes straight through the value box's ValueDouble, with no range check or unit
        // conversion here.
        double result = directionComboBox.ValueDouble;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        directionComboBox.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    public double Elevation
    {
      get
      {
        double result = elevationComboBox.ValueDouble;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        elevationComboBox.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Enterキーをキャッチする順番を設定します。
    /// </summary>
    /// <param name="list">コントロールの順番を示すリスト</param>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
      // Both boxes join group 0, added in this order, so Enter moves from direction to elevation.
      list.Add(directionComboBox, 0);
      list.Add(elevationComboBox, 0);
      GC.KeepAlive(this);
    }
  }
}
