/*
 * Provides a borderless drop-down with load, save and reset actions; each button raises the
 * matching event to subscribers and then closes the form. Enter or Escape also closes it without
 * raising any event. The form registers itself with Application.FormManager as a drop-down when
 * shown and unregisters when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
  /// <summary>
  /// SpotDesignSymbolCreateDropDown の概要の説明です。
  /// </summary>
  public class SpotPartsCreateDialogDesignSymbolDropDown : System.Windows.Forms.Form
  {
    /// <summary>
    /// Raised from the button handlers just before the drop-down closes; the sender is the clicked
    /// button.
    /// </summary>
    public event EventHandler FileLoadClick;
    public event EventHandler FileSaveClick;
    public event EventHandler ResetClick;

    private Forms.Controls.FlatButton buttonFileLoad;
    private Forms.Controls.FlatButton buttonFileSave;
    private PictureBox pictureBox1;

    /// <summary>
    /// 必要なデザイナ変数です。
    /// </summary>          
    private Forms.Controls.FlatButton buttonReset;
    private System.Windows.Forms.Label label1;
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Enter and Escape both only close the drop-down; returning true marks the key as handled so
    /// base processing is skipped.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      if(keyData == Keys.Return)
      {
        Close();
        return true;
      }

      if(keyData == Keys.Escape)
      {
        Close();
        return true;
      }
      return base.ProcessDialogKey (keyData);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown (e);
      // Registration waits until the form is shown and is undone in OnClosed, so the manager lists
      // it only while it is open.
      Application.FormManager.AddDropDown(this);
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed (e);
      Application.FormManager.Remove(this);
    }

    public SpotPartsCreateDialogDesignSymbolDropDown(bool resetEnabled)
    {
      InitializeComponent();
      Application.DpiHelper.SetupDefaultFont(this);
      // The caller decides whether a reset is currently available.
      this.buttonReset.Enabled = resetEnabled;
    }

    /// <summary>
    /// 使用されているリソースに後処理を実行します。
    /// </summary>          
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    #region Windows フォーム デザイナで生成されたコード 
    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCreateDialogDesignSymbolDropDown));
      this.buttonFileLoad = new ValleLia.Forms.Controls.FlatButton();
      this.buttonFileSave = new ValleLia.Forms.Controls.FlatButton();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.buttonReset = new ValleLia.Forms.Controls.FlatButton();
      this.label1 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.SuspendLayout();
      // 
      // buttonFileLoad
      // 
      resources.ApplyResources(this.buttonFileLoad, "buttonFileLoad");
      this.buttonFileLoad.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Import";
      this.buttonFileLoad.Name = "buttonFileLoad";
      this.buttonFileLoad.ShowImage = true;
      this.buttonFileLoad.ButtonClick += new System.EventHandler(this.ButtonFileLoad_ButtonClick);
      // 
      // buttonFileSave
      // 
      resources.ApplyResources(this.buttonFileSave, "buttonFileSave");
      this.buttonFileSave.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Export";
      this.buttonFileSave.Name = "buttonFileSave";
      this.buttonFileSave.ShowImage = true;
      this.buttonFileSave.ButtonClick += new System.EventHandler(this.ButtonFileSave_ButtonClick);
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // buttonReset
      // 
      resources.ApplyResources(this.buttonReset, "buttonReset");
      this.buttonReset.ButtonImageKey = "Cmd.Parts.SpotPartsCreateDialogDropDown.Export";
      this.buttonReset.Name = "buttonReset";
      this.buttonReset.ShowImage = true;
      this.buttonReset.ButtonClick += new System.EventHandler(this.ButtonReset_ButtonClick);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.SystemColors.ControlDark;
      this.label1.Name = "label1";
      // 
      // SpotPartsCreateDialogDesignSymbolDropDown
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.ControlBox = false;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.buttonReset);
      this.Controls.Add(this.buttonFileLoad);
      this.Controls.Add(this.buttonFileSave);
      this.Controls.Add(this.pictureBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SpotPartsCreateDialogDesignSymbolDropDown";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    //------------------------------------------------------------------------
    protected void raise_FileLoadClick(object sender, EventArgs e)
    {
      // Copy the delegate into a local so a handler removed between the null check and the call
      // cannot cause a null invocation.
      EventHandler handler = FileLoadClick;
      if(handler != null)
      {
        handler(sender, e);
      }
    }
    //------------------------------------------------------------------------
    protected void raise_FileSaveClick(object sender, EventArgs e)
    {
      EventHandler handler = FileSaveClick;
      if(handler != null)
      {
        handler(sender, e);
      }
    }
    //------------------------------------------------------------------------
    protected void raise_ResetClick(object sender, EventArgs e)
    {
      EventHandler handler = ResetClick;
      if(handler != null)
      {
        handler(sender, e);
      }
    }

    //------------------------------------------------------------------------
    private void ButtonFileLoad_ButtonClick(object sender, System.EventArgs e)
    {
      // The event is raised before Close, so subscribers run while the drop-down is still open; it
      // then closes regardless of what they did.
      raise_FileLoadClick(sender, e);
      Close();
    }
    //------------------------------------------------------------------------
    private void ButtonFileSave_ButtonClick(object sender, System.EventArgs e)
    {
      raise_FileSaveClick(sender, e);
      Close();
    }
    //------------------------------------------------------------------------
    private void ButtonReset_ButtonClick(object sender, System.EventArgs e)
    {
      raise_ResetClick(sender, e);
      Close();
    }
  }
}
