namespace ValleLia.Commands.Common {
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1001:所有て所の非マネージド リソースを所有する型はファイナライザを定義しなければならない", Justification = "<保留中>")]
public partial class ChartLineMoveContext : UserControl, ICommandChildPanel
  {
// コンポーネント デザイナのサポートに必要なメソッドです。
// このメソッドの内容をコード エディタで変更しないでください。
        private RadioButton radioButtonSize;
      private RadioButton radioButtonMove;
      private Container components = null;
      private HelpIcon helpIcon1;
      #region Private variables
      ChartLineMovePanel panelChartLineMove;
      #endregion
      public ChartLineMoveContext()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }
      [HandleProcessCorruptedStateExceptions()]
      protected override void Dispose(bool disposing) {
          if(disposing) {
              try {
                  this.ReleaseComponents();
              }
              finally {
                  base.Dispose(true);
              }
          }
          else {
              base.Dispose(false);
          }
      }
      private void ReleaseComponents()
      {
          Container container = this.components;
          if(container != null)
          {
              container.Dispose();
          }
          GC.KeepAlive(this);
      }
      private void InitializeComponent()
      {
          ComponentResourceManager resources = new ComponentResourceManager(typeof(ChartLineMoveContext));
          this.radioButtonSize = new RadioButton();
          this.radioButtonMove = new RadioButton();
          this.helpIcon1 = new HelpIcon();
          this.SuspendLayout();
          resources.ApplyResources(this.radioButtonSize, "radioButtonSize");
          this.radioButtonSize.Name = "radioButtonSize";
          this.radioButtonSize.UseVisualStyleBackColor = true;
          this.radioButtonSize.Click += new EventHandler(this.radioButtonSize_Click);
          resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
          this.radioButtonMove.Checked = true;
          this.radioButtonMove.Name = "radioButtonMove";
          this.radioButtonMove.TabStop = true;
          this.radioButtonMove.UseVisualStyleBackColor = true;
          this.radioButtonMove.Click += new EventHandler(this.radioButtonMove_Click);
          resources.ApplyResources(this.helpIcon1, "helpIcon1");
          this.helpIcon1.Name = "helpIcon1";
          this.helpIcon1.PageName = "Cmd.Common.ChartLineMove";
          resources.ApplyResources(this, "$this");
          this.AutoScaleMode = AutoScaleMode.Dpi;
          this.Controls.Add(this.helpIcon1);
          this.Controls.Add(this.radioButtonSize);
          this.Controls.Add(this.radioButtonMove);
          this.Name = "ChartLineMoveContext";
          this.ResumeLayout(false);
          this.PerformLayout();
      }
    #region ICommandChildPanel
    public bool IsMove {
            [return:MarshalAs(UnmanagedType.U1)]
          get {
              bool result = this.radioButtonMove.Checked;
              GC.KeepAlive(this);
              return result;
          }
      }
      
    public bool MoveMode {
            [param:MarshalAs(UnmanagedType.U1)]
          set
          {
              this.radioButtonMove.Checked = value;
              this.radioButtonSize.Checked = !value;
              GC.KeepAlive(this);
          }
      }
    
    public virtual void AcquireParameters()
        {
        }

        public virtual void UpdateParameters()
        {
        }
    #endregion ICommandChildPanel

    #region Private functions
    public void InitContextPanel(ChartLineMovePanel panel)
    {
        this.panelChartLineMove = panel;
        this.MoveMode = panel.IsMove;
        GC.KeepAlive(this);
    }

    private void radioButtonSize_Click(object sender, EventArgs e)
    {
        if (panelChartLineMove != null) {
            panelChartLineMove.MoveMode = this.IsMove;
        }
        GC.KeepAlive(this);
    }

    private void radioButtonMove_Click(object sender, EventArgs e)
    {
        if (panelChartLineMove != null) {
            panelChartLineMove.MoveMode = this.IsMove;
        }
        GC.KeepAlive(this);
    }
    #endregion
  }
}
