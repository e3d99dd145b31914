/*
 * Asks for a single grid pitch as a double in a fixed-size dialog with OK and Cancel buttons. The
 * caller sets Pitch, shows the form modally and reads Pitch back when the result is OK. Because
 * Cancel is the form's CancelButton, pressing Escape also cancels.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
  /// <summary>
  /// ViewportBarGridPitch の概要の説明です。
  /// </summary>
  public class ViewportBarGridPitch : System.Windows.Forms.Form
  {
    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>
    private Button okButton;
    private Button cancelButton;
    private TextBoxWithHeadline pitchTextBox;

    private System.ComponentModel.Container components = null;

    public ViewportBarGridPitch()
    {
      //
      // Windows フォーム デザイナ サポートに必要です。
      //
      InitializeComponent();

      // このフォームは SystemFont(ValleLia.Windows.Forms.DPI_Helper.InitialFont) で設計されています。
      Application.DpiHelper.SetupDefaultFont(this);

    }

    /// <summary>
    /// 使用されているすべてのリソースをクリーンアップします。
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        // Disposing the components is wrapped so that base.Dispose still runs in the finally block
        // if it throws.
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportBarGridPitch));
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.pitchTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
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
      // pitchTextBox
      // 
      resources.ApplyResources(this.pitchTextBox, "pitchTextBox");
      this.pitchTextBox.Name = "pitchTextBox";
      this.pitchTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
      // 
      // ViewportBarGridPitch
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.cancelButton;
      this.Controls.Add(this.pitchTextBox);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ViewportBarGridPitch";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);
    }
    #endregion

    public double Pitch
    {
      get
      {
        // Passes through the text box's ValueDouble with no checking here; InitializeComponent
        // sets the box to the Double value type.
        double result = pitchTextBox.ValueDouble;
        GC.KeepAlive(this);
        return result;
      }
      set
      {
        pitchTextBox.ValueDouble = value;
        GC.KeepAlive(this);
      }
    }
  }
}
