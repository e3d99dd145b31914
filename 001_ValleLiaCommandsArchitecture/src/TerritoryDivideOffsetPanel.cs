/*
 * A Windows Forms panel that edits one floating-point offset interval through a single text box.
 * The interval is read from and written back to the shared Parameters store by AcquireParameters
 * and UpdateParameters. A second instance can be linked to an existing panel through
 * InitContextPanel, and after that it copies each edit into that panel. An unlinked panel raises
 * ParamChanged instead.
 */
using static ValleLia.Application;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace ValleLia.Commands.Architecture {

  /// <summary>
  /// Panel for the offset interval used when dividing a territory.
  /// </summary>
  public class TerritoryDivideOffsetPanel : System.Windows.Forms.UserControl, ICommandChildPanel {

    private Forms.Controls.TextBoxWithHeadline intervalTextBox;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    [SuppressMessage("Microsoft.Reliability", "CA2000:コンテキストの破棄情報メッセージが正しくありません", MessageId = "ValleLia.Commands.Architecture.TerritoryDivideOffsetPanel.#InitializeComponent()", Justification = "<保留中>")]
    public TerritoryDivideOffsetPanel() {
      // このコール は、Windows.Forms フォーム デザイナで必要です。
      InitializeComponent();
      DpiHelper.SetupDefaultFont(this);
      this.Text = "Drawing method";
    }

    /// <summary> 
    /// 使用中のリソースをすべてクリーンアップします。
    /// </summary>
    protected override void Dispose(bool disposing) {
      if(disposing) {
        if(components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region コンポーネント デザイナで生成されたコード
    /// <summary> 
    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InitializeComponent() {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(TerritoryDivideOffsetPanel));
      this.intervalTextBox = new Forms.Controls.TextBoxWithHeadline();
      this.SuspendLayout();
      // 
      // intervalTextBox
      // 
      resources.ApplyResources(this.intervalTextBox, "intervalTextBox");
      this.intervalTextBox.Name = "intervalTextBox";
      this.intervalTextBox.ValueType = Forms.Controls.ValueType.Double;
      this.intervalTextBox.TextChanged += new System.EventHandler(this.IntervalTextBox_TextChanged);
      // 
      // TerritoryDivideOffsetPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.intervalTextBox);
      this.Name = "TerritoryDivideOffsetPanel";
      this.ResumeLayout(false);
    }
    #endregion

    public event EventHandler ParamChanged;
    /// <summary>
    /// Reads and writes the text box directly, so the text box holds the only copy of the value.
    /// </summary>
    public double OffsetInterval {
      get { return intervalTextBox.ValueDouble; }
      set { intervalTextBox.ValueDouble = value; }
    }

    public virtual void AcquireParameters() {
      // Same key as UpdateParameters, so the value saved there is the one loaded here.
      string key = "CmdPanel.Architecture.TerritoryDivideOffsetPanel.Thickness";
      OffsetInterval = Parameters.GetDouble(key, 20.0);
    }

    public virtual void UpdateParameters() {
      string key = "CmdPanel.Architecture.TerritoryDivideOffsetPanel.Thickness";
      Parameters.set_Double(key, OffsetInterval);
    }

    private TerritoryDivideOffsetPanel contextRibbon;
    public void InitContextPanel(TerritoryDivideOffsetPanel control) {
      OffsetInterval = control.OffsetInterval;
      // Shrinks the linked copy to a single text-box row.
      this.Height = this.intervalTextBox.Height;
      // Once this is set, edits go to the linked panel instead of raising ParamChanged.
      contextRibbon = control;
    }

    public void IntervalTextBox_TextChanged(object sender, EventArgs e) {
      if(contextRibbon != null) {
        contextRibbon.OffsetInterval = this.OffsetInterval;
      } else {
        // The sender is the text box, not this panel.
        ParamChanged?.Invoke(sender, e);
      }
    }

  }
}
