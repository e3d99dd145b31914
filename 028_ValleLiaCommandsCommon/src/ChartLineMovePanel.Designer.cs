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
using ValleLia.Math;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;

[global::System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA1001:所有て所の非マネージド リソースを所有する型はファイナライザを定義しなければならない", Justification = "<保留中>")]
public partial class ChartLineMovePanel : UserControl, ICommandChildPanel
  {
// コンポーネント デザイナのサポートに必要なメソッドです。
// このメソッドの内容をコード エディタで変更しないでください。
        private RadioButton radioButtonSize;
      private RadioButton radioButtonMove;
      private HelpIcon helpIcon1;
      private Container components = null;
      public ChartLineMovePanel()
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "編集方法";
        }
        // Clean up any resources being used.
      [HandleProcessCorruptedStateExceptions()]
      protected override void Dispose(bool disposing) {
          if (disposing)
          {
              try {
                  this.ReleaseComponents();
              }
              finally {
                  base.Dispose(true);
              }
          }
          else
          {
              base.Dispose(false);
          }
      }
      private void ReleaseComponents()
      {
          Container container = this.components;
          if (container != null)
          {
              container.Dispose();
          }
          GC.KeepAlive(this);
      }
      private void InitializeComponent()
      {
          ComponentResourceManager resources = new ComponentResourceManager(typeof(ChartLineMovePanel));
          this.radioButtonSize = new RadioButton();
          this.radioButtonMove = new RadioButton();
          this.helpIcon1 = new HelpIcon();
          this.SuspendLayout();
          resources.ApplyResources(this.radioButtonSize, "radioButtonSize");
          this.radioButtonSize.Name = "radioButtonSize";
          this.radioButtonSize.UseVisualStyleBackColor = true;
          resources.ApplyResources(this.radioButtonMove, "radioButtonMove");
          this.radioButtonMove.Checked = true;
          this.radioButtonMove.Name = "radioButtonMove";
          this.radioButtonMove.TabStop = true;
          this.radioButtonMove.UseVisualStyleBackColor = true;
          resources.ApplyResources(this.helpIcon1, "helpIcon1");
          this.helpIcon1.Name = "helpIcon1";
          this.helpIcon1.PageName = "Cmd.Common.ChartLineMove";
          resources.ApplyResources(this, "$this");
          this.AutoScaleMode = AutoScaleMode.Dpi;
          this.Controls.Add(this.helpIcon1);
          this.Controls.Add(this.radioButtonSize);
          this.Controls.Add(this.radioButtonMove);
          this.Name = "ChartLineMovePanel";
          this.ResumeLayout(false);
          this.PerformLayout();
      }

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
            string name = "CmdPanel.Commands.ChartLineMovePanel.radioButtonMove";
            this.radioButtonMove.Checked = Parameters.GetBoolean(name, false);
            this.radioButtonSize.Checked = !this.radioButtonMove.Checked;
            GC.KeepAlive(this);
        }

        public virtual void UpdateParameters()
        {
            string name = "CmdPanel.Commands.ChartLineMovePanel.radioButtonMove";
            Parameters.set_Boolean(name, this.radioButtonMove.Checked);
            GC.KeepAlive(this);
        }
  }
}
