/*
 * Provides the compact right-click panel for the area command, with two mutually exclusive line
 * and arc buttons and an entry-text check box. SetPanel copies the current state from the
 * command's control and result panels and keeps references to them. Each button click or check
 * change is then written back to those panels. The check box and its label are hidden in the
 * constructor, so in practice only the line/arc choice is shown.
 */
using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
  /// <summary>
  /// コンテキストコントロールパネル
  /// </summary>
  public class PlanimetryContextPanel : UserControl
  {
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.CheckBox entryTextCheckBox;
    private System.Windows.Forms.Label label2;
    private ValleLia.Forms.Controls.FlatButton arcButton;
    private ValleLia.Forms.Controls.FlatButton lineButton;
    private System.ComponentModel.Container components;

    /// <summary>
    /// コントロールパネル
    /// </summary>
    private PlanimetryPanel panel;

    /// <summary>
    /// 結果コントロールパネル
    /// </summary>
    private PlanimetryResultPanel resultPanel;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PlanimetryContextPanel()
    {
      try
      {
      // 必要なデザイナのサポート
      InitializeComponent();

      Application.DpiHelper.SetupDefaultFont(this);

      this.entryTextCheckBox.Visible = false;
      this.label1.Visible = false;
      // Hiding the check box and label1 and cutting the height at label1's top leaves just the
      // line/arc buttons visible.
      this.Height = this.label1.Top;
      }
      catch
      {
        // If construction fails, components are disposed before the exception is rethrown, so a
        // half-built control does not keep its resources.
        this.Dispose(true);
        throw;
      }
    }

    /// <summary>
    /// 使用されているコンポーネントを後始末します。
    /// </summary>
    private void ReleaseComponents()
    {
      if (this.components != null)
        this.components.Dispose();
    }

    /// <summary>
    /// 使用中のリソースを後始末します。
    /// </summary>
    /// <param name="disposing">マネージ リソースを破棄する場合は true</param>
    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on explicit disposal. base.Dispose is called in a
      // finally block, so it runs even if releasing components throws.
      if (disposing)
      {
        try
        {
          this.ReleaseComponents();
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

    #region Windows フォーム デザイナで生成されたコード

    /// <summary>
    /// デザイナ サポートに必要なメソッドです。コードは
    /// Windows フォーム デザイナで修正できます。
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlanimetryContextPanel));
      this.label1 = new System.Windows.Forms.Label();
      this.entryTextCheckBox = new System.Windows.Forms.CheckBox();
      this.label2 = new System.Windows.Forms.Label();
      this.arcButton = new ValleLia.Forms.Controls.FlatButton();
      this.lineButton = new ValleLia.Forms.Controls.FlatButton();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.SystemColors.ControlText;
      this.label1.Name = "label1";
      // 
      // entryTextCheckBox
      // 
      resources.ApplyResources(this.entryTextCheckBox, "entryTextCheckBox");
      this.entryTextCheckBox.Checked = true;
      this.entryTextCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
      this.entryTextCheckBox.Name = "entryTextCheckBox";
      this.entryTextCheckBox.UseVisualStyleBackColor = true;
      this.entryTextCheckBox.CheckedChanged += new System.EventHandler(this.EntryTextCheckBox_CheckedChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // arcButton
      // 
      resources.ApplyResources(this.arcButton, "arcButton");
      this.arcButton.ButtonImageKey = "PlanimetryArc";
      this.arcButton.FlatStyle = false;
      this.arcButton.Name = "arcButton";
      this.arcButton.ShowImage = true;
      this.arcButton.ButtonClick += new System.EventHandler(this.ArcButton_ButtonClick);
      // 
      // lineButton
      // 
      resources.ApplyResources(this.lineButton, "lineButton");
      this.lineButton.ButtonImageKey = "PlanimetryLine";
      this.lineButton.Checked = true;
      this.lineButton.FlatStyle = false;
      this.lineButton.Name = "lineButton";
      this.lineButton.ShowImage = true;
      this.lineButton.ButtonClick += new System.EventHandler(this.LineButton_ButtonClick);
      // 
      // PlanimetryContextPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.label2);
      this.Controls.Add(this.arcButton);
      this.Controls.Add(this.lineButton);
      this.Controls.Add(this.entryTextCheckBox);
      this.Controls.Add(this.label1);
      this.Name = "PlanimetryContextPanel";
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    /// <summary>
    /// コントロールパネルを取得する
    /// </summary>
    /// <param name="panel">コントロールパネル</param>
    /// <param name="resultPanel">結果コントロールパネル</param>
    public void SetPanel(PlanimetryPanel panel, PlanimetryResultPanel resultPanel)
    {
      // The buttons are set before the panel references are stored. Any change events raised here
      // find the references still null and write nothing back.
      this.arcButton.Checked = panel.ArcPoint;
      this.lineButton.Checked = panel.ArcPoint == false;
      this.entryTextCheckBox.Checked = resultPanel.EntryText;

      this.panel = panel;
      this.resultPanel = resultPanel;
    }

    /// <summary>
    /// 直線ボタンがクリックされた
    /// </summary>
    /// <param name="sender">送信者</param>
    /// <param name="e">引数</param>
    private void LineButton_ButtonClick(object sender, System.EventArgs e)
    {
      this.arcButton.Checked = false;
      this.lineButton.Checked = true;

      // コントロールパネルに反映
      if (this.panel != null)
      {
        // Both buttons behave as a radio pair; after a click, ArcPoint is taken from the arc
        // button's state, so the line button always sets it to false.
        this.panel.ArcPoint = this.arcButton.Checked;
      }
    }

    /// <summary>
    /// 円弧ボタンがクリックされた
    /// </summary>
    /// <param name="sender">送信者</param>
    /// <param name="e">引数</param>
    private void ArcButton_ButtonClick(object sender, System.EventArgs e)
    {
      this.arcButton.Checked = true;
      this.lineButton.Checked = false;

      // コントロールパネルに反映
      if (this.panel != null)
      {
        this.panel.ArcPoint = this.arcButton.Checked;
      }
    }

    /// <summary>
    /// 文字入力チェック変更時のイベントハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">引数</param>
    private void EntryTextCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
      // 結果コントロールパネルに反映
      if (this.resultPanel != null)
      {
        // Updates EntryText on the result panel once SetPanel has supplied it.
        this.resultPanel.EntryText = this.entryTextCheckBox.Checked;
      }
    }
  }
}
