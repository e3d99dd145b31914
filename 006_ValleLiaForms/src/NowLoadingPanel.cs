/*
 * A placeholder shown while a panel is still loading. It holds a marquee progress bar and a label
 * whose text and layout come from resources. On each resize it keeps the bar centred and places
 * the label just above it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Forms
{
  /// <summary>
  /// Panel.
  /// </summary>
  public class NowLoadingPanel : UserControl
  {
    private System.Windows.Forms.ProgressBar progressBar1;
    private System.Windows.Forms.Label label1;
    /// <summary>
    /// Null unless the designer adds components; Dispose checks for that.
    /// </summary>
    private System.ComponentModel.Container components = null;
    /// <summary>
    /// Constructor
    /// </summary>
    public NowLoadingPanel()
    {
      InitializeComponent();
    }

    /// <summary>
    /// 	Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NowLoadingPanel));
      this.progressBar1 = new System.Windows.Forms.ProgressBar();
      this.label1 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // progressBar1
      // 
      resources.ApplyResources(this.progressBar1, "progressBar1");
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Step = 1;
      this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // NowLoadingPanel
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.label1);
      this.Controls.Add(this.progressBar1);
      this.Name = "NowLoadingPanel";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    
    #endregion

    /// <summary>
    /// OnResize
    /// </summary>
    protected override void OnResize(EventArgs e)
    {
      // Centring example: a panel 200 wide with a bar 100 wide gives w = 50 and x = 50, so the bar
      // spans 50 to 150.
      int w = progressBar1.Width / 2;
      int x = Width / 2 - w;
      progressBar1.Left = x;

      int h = progressBar1.Height / 2;
      int y = Height / 2 - h;
      progressBar1.Top = y;

      int ww = label1.Width / 2;
      int xx = Width / 2 - ww;
      label1.Left = xx;

      // The label's full height is subtracted, so its bottom edge rests on the bar's top edge;
      // with a bar top of 90 and a label 20 high, the label top is 70.
      int hh = label1.Height;
      int yy = progressBar1.Top - hh;
      label1.Top = yy;
    }
  }
}
