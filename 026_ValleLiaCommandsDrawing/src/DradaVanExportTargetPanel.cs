/*
 * Hosts a panel of three radio buttons that choose the export target range: the whole drawing, the
 * current view or the selected system. RangeType converts between the button states and the Range
 * enum, and ChecksEnabled enables or disables the three buttons together. AcquireParameters and
 * UpdateParameters load and save the range in the shared Parameters store. All three buttons start
 * disabled, so a caller must set ChecksEnabled to true before the user can pick one. Each
 * CheckedChanged handler clears the other buttons and raises RangeTypeChanged only when its own
 * range is the one the getter reports.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
/// MEL-BIM出力対象範囲パネル
/// </summary>
    public class DradaVanExportTargetPanel : UserControl,ICommandChildPanel
    {
        /// <summary>
        /// 対象範囲種別
        /// </summary>
        public enum Range
        {
            /// <summary>選択なし</summary>
            None,
            /// <summary>図面全体</summary>
            Whole,
            /// <summary>カレントビュー</summary>
            CurrentView,
            /// <summary>選択した系統</summary>
            Selected,
        }

        /// <summary>
        /// All three range buttons are created disabled and unchecked, so RangeType reads None
        /// until something sets it.
        /// </summary>
        private RadioButton radioButtonWhole;
        private RadioButton radioButtonCurrentView;
        private RadioButton radioButtonSelected;
 
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DradaVanExportTargetPanel():base()
        {
            // Becomes true only once setup completes; the finally block checks it.
            bool complete = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                Text = "対象範囲";
                complete = true;
            }
            finally
            {
                // If setup threw, the partly built control is disposed before the exception
                // propagates.
                if(!complete) base.Dispose(true);
            }
        }
 
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        private void DisposeDispose()
        {
            // Disposes the designer container only when one exists.
            if( components != null )
                components.Dispose();
            GC.KeepAlive(this);
        }
 
        #region Windows フォーム デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.radioButtonWhole = new System.Windows.Forms.RadioButton();
            this.radioButtonCurrentView = new System.Windows.Forms.RadioButton();
            this.radioButtonSelected = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonWhole
            // 
            this.radioButtonWhole.Enabled = false;
            this.radioButtonWhole.Location = new System.Drawing.Point(0, 0);
            this.radioButtonWhole.Name = "radioButtonWhole";
            this.radioButtonWhole.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonWhole.Size = new System.Drawing.Size(164, 22);
            this.radioButtonWhole.TabIndex = 0;
            this.radioButtonWhole.TabStop = true;
            this.radioButtonWhole.Text = "図面全体を対象とする";
            this.radioButtonWhole.UseVisualStyleBackColor = true;
            this.radioButtonWhole.CheckedChanged += new System.EventHandler(this.RadioButtonWhole_CheckedChanged);
            // 
            // radioButtonCurrentView
            // 
            this.radioButtonCurrentView.Enabled = false;
            this.radioButtonCurrentView.Location = new System.Drawing.Point(0, 22);
            this.radioButtonCurrentView.Name = "radioButtonCurrentView";
            this.radioButtonCurrentView.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonCurrentView.Size = new System.Drawing.Size(164, 22);
            this.radioButtonCurrentView.TabIndex = 1;
            this.radioButtonCurrentView.TabStop = true;
            this.radioButtonCurrentView.Text = "カレントビューのみ対象とする";
            this.radioButtonCurrentView.UseVisualStyleBackColor = true;
            this.radioButtonCurrentView.CheckedChanged += new System.EventHandler(this.RadioButtonCurrentView_CheckedChanged);
            // 
            // radioButtonSelected
            // 
            this.radioButtonSelected.Enabled = false;
            this.radioButtonSelected.Location = new System.Drawing.Point(0, 44);
            this.radioButtonSelected.Name = "radioButtonSelected";
            this.radioButtonSelected.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonSelected.Size = new System.Drawing.Size(164, 22);
            this.radioButtonSelected.TabIndex = 2;
            this.radioButtonSelected.TabStop = true;
            this.radioButtonSelected.Text = "選択した系統を対象とする";
            this.radioButtonSelected.UseVisualStyleBackColor = true;
            this.radioButtonSelected.CheckedChanged += new System.EventHandler(this.RadioButtonSelected_CheckedChanged);
            // 
            // DradaVanExportTargetPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonSelected);
            this.Controls.Add(this.radioButtonCurrentView);
            this.Controls.Add(this.radioButtonWhole);
            this.Name = "DradaVanExportTargetPanel";
            this.Size = new System.Drawing.Size(164, 66);
            this.ResumeLayout(false);
        }        
        #endregion

        /// <summary>
        /// 対象範囲
        /// </summary>
        public DradaVanExportTargetPanel.Range RangeType
        {
            get
            {
                // Precedence is CurrentView, then Selected, then Whole. For example, with Selected
                // and Whole both checked, the result is Selected. None is returned only when no
                // button is checked.
                if(radioButtonCurrentView.Checked)
                {
                    GC.KeepAlive(this);
                    return Range.CurrentView;
                }
                else if(radioButtonSelected.Checked)
                {
                    GC.KeepAlive(this);
                    return Range.Selected;
                }
                else if(radioButtonWhole.Checked)
                {
                    GC.KeepAlive(this);
                    return Range.Whole;
                }
                else
                {
                    return Range.None;
                }
            }
            set
            {
                // Each branch writes all three buttons, so exactly one is checked afterwards, and
                // any changed state runs the matching CheckedChanged handler.
                if(value==Range.CurrentView)
                {
                    radioButtonWhole.Checked=false;
                    radioButtonCurrentView.Checked=true;
                    radioButtonSelected.Checked=false;
                }
                else if(value==Range.Selected)
                {
                    radioButtonWhole.Checked=false;
                    radioButtonCurrentView.Checked=false;
                    radioButtonSelected.Checked=true;
                }
                else
                {
                    // Whole and None both land here, so setting None checks Whole. A panel can
                    // report None only before its first set, and a stored None comes back as
                    // Whole.
                    radioButtonWhole.Checked=true;
                    radioButtonCurrentView.Checked=false;
                    radioButtonSelected.Checked=false;
                }
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 項目の有効性
        /// </summary>
        public bool ChecksEnabled
        {
            // Reads only the whole-drawing button as the group's state. It agrees with the other
            // two as long as they are changed only through this setter.
            [return:MarshalAs(UnmanagedType.U1)]
            get
            {
                bool forReturn=radioButtonWhole.Enabled;
                GC.KeepAlive(this);
                return forReturn;
            }
 
            // MarshalAs U1 fixes a one-byte bool layout when the value crosses into native code;
            // ordinary managed calls are unaffected.
            [param:MarshalAs(UnmanagedType.U1)]
            set
            {
                // All three buttons are switched together, so this property never leaves the group
                // partly enabled.
                radioButtonWhole.Enabled=value;
                radioButtonCurrentView.Enabled=value;
                radioButtonSelected.Enabled=value;
                GC.KeepAlive(this);
            }
        }
 
        /// <summary>
        /// 対象範囲変更
        /// </summary>
        public event EventHandler RangeTypeChanged;

        /// <summary>
        /// 対象範囲変更
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">イベント引数</param>
       protected void raise_RangeTypeChanged(object sender, EventArgs e)
       {
          // The null-conditional call makes raising with no subscribers a no-op.
          RangeTypeChanged?.Invoke(sender, e);
       }
 
        /// <summary>
        /// パラメータ取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            // This key must match the one in UpdateParameters so that save and load use the same
            // entry.
            const string TAG="CmdPanel.Drawing.DradaVanExportTargetPanel.RangeType";

            // Defaults to Whole when nothing is stored. Applying the value through the setter
            // updates the buttons and raises RangeTypeChanged from the handler of the button that
            // becomes checked.
            RangeType=Parameters.GetEnum<Range>(TAG,Range.Whole);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ更新
        /// </summary>
        public virtual void UpdateParameters()
        {
            const string TAG="CmdPanel.Drawing.DradaVanExportTargetPanel.RangeType";

            // RangeType is None if no button is checked, and that value is stored as is. Loading
            // it back turns it into Whole through the setter.
            Parameters.SetValue<Range>(TAG,RangeType);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 図面全体のチェックが 行われたとき
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonWhole_CheckedChanged(object sender, EventArgs e)
        {
            // Acts only when the getter reports Whole, so unchecking this button raises nothing.
            // The event carries EventArgs.Empty rather than the incoming arguments.
            if(RangeType==Range.Whole)
            {
                radioButtonCurrentView.Checked=false;
                radioButtonSelected.Checked=false;
                raise_RangeTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// カレントビューのみ対象のチェックが 行われたとき
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonCurrentView_CheckedChanged(object sender, EventArgs e)
        {
            // CurrentView has top precedence in the getter, so this branch runs whenever the
            // current-view button is checked.
            if(RangeType==Range.CurrentView)
            {
                radioButtonWhole.Checked=false;
                radioButtonSelected.Checked=false;
                raise_RangeTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 選択した系統を対象のチェックが行われたとき
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonSelected_CheckedChanged(object sender, EventArgs e)
        {
            // Runs only when the current-view button is not also checked, because the getter tests
            // it first.
            if(RangeType==Range.Selected)
            {
                radioButtonWhole.Checked=false;
                radioButtonCurrentView.Checked=false;
                raise_RangeTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the panel's resources go first, and base cleanup runs in
            // finally even if that step throws.
            if (disposing)
            {
                try
                {
                    DisposeDispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // The finalizer path leaves cleanup to the base class alone.
                base.Dispose(false);
            }
        }
    }
}
