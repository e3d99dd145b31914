using System;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
  public partial class PartsSubsetOrderDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (components != null)
          {
            components.Dispose();
          }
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

    #region コンポーネント デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSubsetOrderDialog));
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.partsTreeView1 = new ValleLia.Forms.Controls.PartsTreeView();
      this.downButton = new ValleLia.Forms.Controls.FlatButton();
      this.upButton = new ValleLia.Forms.Controls.FlatButton();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.SuspendLayout();
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // partsTreeView1
      // 
      this.partsTreeView1.AllowDrop = true;
      resources.ApplyResources(this.partsTreeView1, "partsTreeView1");
      this.partsTreeView1.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
      this.partsTreeView1.EnabledDisplayLineByDragDrop = true;
      this.partsTreeView1.EnabledRowsMoveInsertByDragDrop = true;
      this.partsTreeView1.HideSelection = false;
      this.partsTreeView1.Name = "partsTreeView1";
      this.partsTreeView1.RowsDownButton = this.downButton;
      this.partsTreeView1.RowsUpButton = this.upButton;
      this.partsTreeView1.SelectedNodeName = "";
      this.partsTreeView1.Sorted = true;
      this.partsTreeView1.RowsMove += new ValleLia.Forms.Controls.TreeViewRowsMoveEventHandler(this.partsTreeView1_RowsMove);
      this.partsTreeView1.DrawNode += new System.Windows.Forms.DrawTreeNodeEventHandler(this.partsTreeView1_DrawNode);
      this.partsTreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.partsTreeView1_AfterSelect);
      // 
      // downButton
      // 
      resources.ApplyResources(this.downButton, "downButton");
      this.downButton.ButtonImageKey = "ArrowDown";
      this.downButton.FlatStyle = false;
      this.downButton.Name = "downButton";
      this.downButton.ShowImage = true;
      this.downButton.ShowText = false;
      // 
      // upButton
      // 
      resources.ApplyResources(this.upButton, "upButton");
      this.upButton.ButtonImageKey = "ArrowUp";
      this.upButton.FlatStyle = false;
      this.upButton.Name = "upButton";
      this.upButton.ShowImage = true;
      this.upButton.ShowText = false;
      // 
      // $this
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.downButton);
      this.Controls.Add(this.upButton);
      this.Controls.Add(this.partsTreeView1);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PartsSubsetOrderDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private ValleLia.Forms.Controls.PartsTreeView partsTreeView1;
    private FlatButton downButton;
    private FlatButton upButton;
    private System.Windows.Forms.ToolTip toolTip1;
  }
}
