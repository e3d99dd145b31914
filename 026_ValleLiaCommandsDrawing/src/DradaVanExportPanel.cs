/*
 * Hosts a small command panel with a start button and three radio buttons that pick one Function
 * value. FunctionType converts the button states to the enum and back. AcquireParameters and
 * UpdateParameters load and save that value in the shared Parameters store under one key. Each
 * radio button's CheckedChanged handler clears the other two buttons when the getter reports its
 * own function, then raises FunctionCheckChanged. A click on the start button is passed on as
 * ButtonStartClick, with the panel as sender. The replacement button is built hidden, so only the
 * setter or a stored parameter can check it.
 */
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Shading;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// MEL-BIM出力パネル
    /// </summary>
    public class DradaVanExportPanel : UserControl,ICommandChildPanel
    {
        /// <summary>
        /// 機能種別
        /// </summary>
        public enum Function
        {
            /// <summary>配置</summary>
            Placement,
            /// <summary>再選定</summary>
            Replacement,
            /// <summary>冷媒系統選択</summary>
            SelectRefrigerant,
        }

        /// <summary>
        /// Wired in InitializeComponent to ButtonStart_ButtonClick, which re-raises the click as
        /// ButtonStartClick.
        /// </summary>
        private FlatButton buttonStart;
        /// <summary>
        /// Checked at construction, so a new panel reports Function.Placement before any parameters
        /// are loaded.
        /// </summary>
        private RadioButton radioButtonPlacement;
        /// <summary>
        /// Built with Visible false, so the user cannot click it, but the FunctionType setter can
        /// still check it.
        /// </summary>
        private RadioButton radioButtonReplacement;
        private RadioButton radioButtonRefrigerant;

 
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DradaVanExportPanel():base()
        {
            // Becomes true only after every setup step succeeds, so the finally block can tell
            // success from a thrown exception.
            bool complete = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                Text = "DRADAVAN";
                complete = true;
            }
            finally
            {
                // If InitializeComponent or the font setup threw, the partly built control and its
                // children are disposed before the exception leaves the constructor.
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
            // Keeps this instance reachable until the cleanup above has finished.
            GC.KeepAlive(this);
        }
 
        #region Windows フォーム デザイナで生成されたコード 

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonPlacement = new System.Windows.Forms.RadioButton();
            this.radioButtonReplacement = new System.Windows.Forms.RadioButton();
            this.radioButtonRefrigerant = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // buttonStart
            // 
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.ButtonText = "開始する";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Location = new System.Drawing.Point(0, 0);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.Size = new System.Drawing.Size(75, 44);
            this.buttonStart.ButtonClick += new System.EventHandler(this.ButtonStart_ButtonClick);
            // 
            // radioButtonPlacement
            // 
            this.radioButtonPlacement.Checked = true;
            this.radioButtonPlacement.Location = new System.Drawing.Point(75, 0);
            this.radioButtonPlacement.Name = "radioButtonPlacement";
            this.radioButtonPlacement.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonPlacement.Size = new System.Drawing.Size(90, 22);
            this.radioButtonPlacement.TabIndex = 1;
            this.radioButtonPlacement.TabStop = true;
            this.radioButtonPlacement.Text = "機器配置";
            this.radioButtonPlacement.UseVisualStyleBackColor = true;
            this.radioButtonPlacement.CheckedChanged += new System.EventHandler(this.RadioButtonPlacement_CheckedChanged);
            // 
            // radioButtonReplacement
            // 
            this.radioButtonReplacement.Location = new System.Drawing.Point(75, 44);
            this.radioButtonReplacement.Name = "radioButtonReplacement";
            this.radioButtonReplacement.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonReplacement.Size = new System.Drawing.Size(90, 22);
            this.radioButtonReplacement.TabIndex = 2;
            this.radioButtonReplacement.TabStop = true;
            this.radioButtonReplacement.Text = "機器再選定";
            this.radioButtonReplacement.UseVisualStyleBackColor = true;
            this.radioButtonReplacement.Visible = false;
            this.radioButtonReplacement.CheckedChanged += new System.EventHandler(this.RadioButtonReplacement_CheckedChanged);
            // 
            // radioButtonRefrigerant
            // 
            this.radioButtonRefrigerant.Location = new System.Drawing.Point(75, 22);
            this.radioButtonRefrigerant.Name = "radioButtonRefrigerant";
            this.radioButtonRefrigerant.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.radioButtonRefrigerant.Size = new System.Drawing.Size(90, 22);
            this.radioButtonRefrigerant.TabIndex = 3;
            this.radioButtonRefrigerant.TabStop = true;
            this.radioButtonRefrigerant.Text = "冷媒配管";
            this.radioButtonRefrigerant.UseVisualStyleBackColor = true;
            this.radioButtonRefrigerant.CheckedChanged += new System.EventHandler(this.RadioButtonRefrigerant_CheckedChanged);
            // 
            // DradaVanExportPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonRefrigerant);
            this.Controls.Add(this.radioButtonReplacement);
            this.Controls.Add(this.radioButtonPlacement);
            this.Controls.Add(this.buttonStart);
            this.Name = "DradaVanExportPanel";
            this.Size = new System.Drawing.Size(165, 66);
            this.ResumeLayout(false);
        }        
        #endregion

        /// <summary>
        /// 機能選択
        /// </summary>
        public Function FunctionType
        {
            get
            {
                // Buttons are tested in a fixed order: Replacement wins over SelectRefrigerant,
                // and anything else reads as Placement, including no button checked. For example,
                // if Replacement and Refrigerant were both checked, the result is Replacement.
                if(radioButtonReplacement.Checked)
                {
                    GC.KeepAlive(this);
                    return Function.Replacement;
                }
                else if(radioButtonRefrigerant.Checked)
                {
                    GC.KeepAlive(this);
                    return Function.SelectRefrigerant;
                }
                else
                {
                    return Function.Placement;
                }
            }
            // Each branch sets all three buttons, so exactly one is checked after the call. Each
            // assignment that changes a state fires that button's CheckedChanged handler and so
            // FunctionCheckChanged.
            set
            {
                if(value==Function.Replacement)
                {
                    radioButtonPlacement.Checked=false;
                    radioButtonReplacement.Checked=true;
                    radioButtonRefrigerant.Checked=false;
                }
                else if(value==Function.SelectRefrigerant)
                {
                    radioButtonPlacement.Checked=false;
                    radioButtonReplacement.Checked=false;
                    radioButtonRefrigerant.Checked=true;
                }
                else
                {
                    // Placement lands here, and so does any value outside the two named cases,
                    // such as a cast integer that is not a member.
                    radioButtonPlacement.Checked=true;
                    radioButtonReplacement.Checked=false;
                    radioButtonRefrigerant.Checked=false;
                }
                GC.KeepAlive(this);
            }
        }
 
        /// <summary>
        /// 開始ボタンをクリックしたとき
        /// </summary>
        public event EventHandler ButtonStartClick;

        /// <summary>
        /// 開始ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">イベント引数</param>
       protected void raise_ButtonStartClick(object sender, EventArgs e)
       {
          // The null-conditional call makes raising with no subscribers a no-op.
          ButtonStartClick?.Invoke(sender, e);
       }

        /// <summary>
        /// 機能変更
        /// </summary>
        public event EventHandler FunctionCheckChanged;

        /// <summary>
        /// 機能変更
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">イベント引数</param>
       protected void raise_FunctionCheckChanged(object sender, EventArgs e)
       {
          FunctionCheckChanged?.Invoke(sender, e);
       }
 
        /// <summary>
        /// パラメータ取得
        /// </summary>
        public virtual void AcquireParameters()
        {
            // This key must match the one in UpdateParameters, or the saved and loaded values
            // refer to different entries.
            const string TAG="CmdPanel.Drawing.DradaVanExportPanel.FunctionType";

            // Reads the stored choice, with Placement as the default, and applies it through the
            // setter. Loading therefore updates the buttons, and it raises FunctionCheckChanged
            // whenever a button's state changes.
            FunctionType=Parameters.GetEnum<Function>(TAG,Function.Placement);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// パラメータ更新
        /// </summary>
        public virtual void UpdateParameters()
        {
            const string TAG="CmdPanel.Drawing.DradaVanExportPanel.FunctionType";

            // Saves what the getter derives from the buttons, so the stored value is always one of
            // the three Function members.
            Parameters.SetValue<Function>(TAG,FunctionType);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 開始ボタンをクリックしたとき
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void ButtonStart_ButtonClick(object sender,EventArgs e)
        {
            // Passes the panel, not the inner button, as sender.
            raise_ButtonStartClick(this,e);
        }
 
        /// <summary>
        /// 機器配置
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonPlacement_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires on both checking and unchecking, so the siblings are cleared
            // only when the getter now reports Placement. While Replacement or Refrigerant is
            // still checked, the getter's precedence keeps this branch from running.
            if(FunctionType==Function.Placement)
            {
                radioButtonReplacement.Checked=false;
                radioButtonRefrigerant.Checked=false;
            }

            // Raised on every state change of this button, checked or unchecked, so one switch
            // between functions can reach subscribers more than once. Subscribers should read
            // FunctionType rather than count events.
            raise_FunctionCheckChanged(this,e);
        }

        /// <summary>
        /// 機器再選定
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonReplacement_CheckedChanged(object sender, EventArgs e)
        {
            // Same pattern as the placement handler. Replacement has top precedence in the getter,
            // so this branch runs whenever the replacement button is checked.
            if(FunctionType==Function.Replacement)
            {
                radioButtonPlacement.Checked=false;
                radioButtonRefrigerant.Checked=false;
            }

            // Raised on both transitions of this button, like the other two handlers.
            raise_FunctionCheckChanged(this,e);
        }

        /// <summary>
        /// 冷媒系統選択
        /// </summary>
        /// <param name="sender">配信者</param>
        /// <param name="e">引数</param>
        private void RadioButtonRefrigerant_CheckedChanged(object sender, EventArgs e)
        {
            // Runs only when Replacement is not also checked, because the getter tests Replacement
            // first.
            if(FunctionType==Function.SelectRefrigerant)
            {
                radioButtonPlacement.Checked=false;
                radioButtonReplacement.Checked=false;
            }

            raise_FunctionCheckChanged(this,e);
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the panel's own resources are released first, and base cleanup
            // runs in finally even if that step throws.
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
                // On the finalizer path no managed members are touched, and only the base class
                // cleans up.
                base.Dispose(false);
            }
        }
    }
}
