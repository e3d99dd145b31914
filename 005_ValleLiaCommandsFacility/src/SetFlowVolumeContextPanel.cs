/*
 * A panel that shows and edits the flow-volume settings of a SetFlowVolumePanel. It copies the
 * panel's radio choice, auto-adjust flag and volume text into its controls once, at construction.
 * After that, each control's change event writes the new value straight back to that panel. When
 * ductMode is true, InitParam replaces the text field's format and label and the check box's
 * caption.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// SetFlowVolume コマンドで通常時に表示されるコンテキストパネルです
	/// </summary>
	public class SetFlowVolumeContextPanel : System.Windows.Forms.UserControl
	{
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUpDown;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineFlowVolume;
		private System.Windows.Forms.RadioButton radioButtonShow;
		private System.Windows.Forms.RadioButton radioButtonSet;
		private System.Windows.Forms.CheckBox checkBoxFlow;
		private System.Windows.Forms.RadioButton radioButtonClear;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Source and sink of every value shown here; every use is guarded, so a null panel gives a
		/// panel that edits nothing outside itself.
		/// </summary>
		private SetFlowVolumePanel panel;

		private bool ductMode;

		/// <summary>
		/// Stays false while InitParam loads the text from the panel, so the TextChanged that this
		/// raises is not written back to the panel.
		/// </summary>
		private bool bStarted;

		public SetFlowVolumeContextPanel( SetFlowVolumePanel panel, bool ductMode )
		{
			// Becomes true only after InitParam finishes; if any earlier step throws, the finally
			// block disposes the half-built control.
			bool bOK = false;

			try
			{
				// この呼び出しはデザイナ用です。
				InitializeComponent();

				// 各コントロールが持つフォントを、論理 DPI に合わせて再設定する
				ValleLia.Application.DpiHelper.SetupDefaultFont( this );

				bStarted = false;
				this.panel = panel;
				this.ductMode = ductMode;

				// パラメータ初期化
				this.InitParam();

				bOK = true;
			}
			finally
			{
				if( !bOK )
					base.Dispose(true);
			}// end finally
		}// end constructor()

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetFlowVolumeContextPanel));
			this.textBoxWithHeadlineFlowVolume = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioButtonShow = new System.Windows.Forms.RadioButton();
			this.radioButtonSet = new System.Windows.Forms.RadioButton();
			this.checkBoxFlow = new System.Windows.Forms.CheckBox();
			this.radioButtonClear = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineFlowVolume
			// 
			resources.ApplyResources(this.textBoxWithHeadlineFlowVolume, "textBoxWithHeadlineFlowVolume");
			this.textBoxWithHeadlineFlowVolume.Name = "textBoxWithHeadlineFlowVolume";
			this.textBoxWithHeadlineFlowVolume.ValueType = ValleLia.Forms.Controls.ValueType.Absolute;
			this.textBoxWithHeadlineFlowVolume.TextChanged += new System.EventHandler(this.textBoxWithHeadlineFlowVolume_TextChanged);
			// 
			// radioButtonShow
			// 
			resources.ApplyResources(this.radioButtonShow, "radioButtonShow");
			this.radioButtonShow.Name = "radioButtonShow";
			this.radioButtonShow.UseVisualStyleBackColor = true;
			this.radioButtonShow.CheckedChanged += new System.EventHandler(this.radioButtonSet_CheckedChanged);
			// 
			// radioButtonSet
			// 
			resources.ApplyResources(this.radioButtonSet, "radioButtonSet");
			this.radioButtonSet.Checked = true;
			this.radioButtonSet.Name = "radioButtonSet";
			this.radioButtonSet.TabStop = true;
			this.radioButtonSet.UseVisualStyleBackColor = true;
			this.radioButtonSet.CheckedChanged += new System.EventHandler(this.radioButtonSet_CheckedChanged);
			// 
			// checkBoxFlow
			// 
			resources.ApplyResources(this.checkBoxFlow, "checkBoxFlow");
			this.checkBoxFlow.Name = "checkBoxFlow";
			this.checkBoxFlow.UseVisualStyleBackColor = true;
			this.checkBoxFlow.CheckedChanged += new System.EventHandler(this.checkBoxFlow_CheckedChanged);
			// 
			// radioButtonClear
			// 
			resources.ApplyResources(this.radioButtonClear, "radioButtonClear");
			this.radioButtonClear.Name = "radioButtonClear";
			this.radioButtonClear.UseVisualStyleBackColor = true;
			this.radioButtonClear.CheckedChanged += new System.EventHandler(this.radioButtonClear_CheckedChanged);
			// 
			// SetFlowVolumeContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.radioButtonClear);
			this.Controls.Add(this.checkBoxFlow);
			this.Controls.Add(this.radioButtonShow);
			this.Controls.Add(this.radioButtonSet);
			this.Controls.Add(this.textBoxWithHeadlineFlowVolume);
			this.Name = "SetFlowVolumeContextPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

        /// <summary>
        /// 自動調整ボタンプロパティ。
        /// </summary>
        public bool SetFlow
        {
            // KeepAlive keeps this control reachable until Checked has been read.
            get { bool returnValue = this.checkBoxFlow.Checked; System.GC.KeepAlive(this); return returnValue; }
            set { this.checkBoxFlow.Checked = value; }
        }// end SetFlow プロパティ

        /// <summary>
		/// 選択ラジオボタンプロパティ。 戻り値：
		/// 1:風量を設定する：radioButtonSet
		/// 2:風量をクリアする：radioButtonClear
		/// 3:風量を参照する：radioButtonShow
		/// その他:エラー
		/// </summary>
		public int RadioButtonNo 
		{
			get 
			{
				// Checked in the order Set, Clear, Show; the first checked button decides the
				// number.
				if (this.radioButtonSet.Checked)   { System.GC.KeepAlive(this); return 1; }
				if (this.radioButtonClear.Checked) { System.GC.KeepAlive(this); return 2; }
				if (this.radioButtonShow.Checked)  { System.GC.KeepAlive(this); return 3; }
				// Reached only when none of the three buttons is checked.
				return 0;
			}
			set
			{
				// Each assignment can raise CheckedChanged and so RadioButtonChanged, which pushes
				// the current number to the panel during the update; any value other than 1, 2 or
				// 3 unchecks all three.
				this.radioButtonSet.Checked   = ( value == 1 );
				this.radioButtonClear.Checked = ( value == 2 );
				this.radioButtonShow.Checked  = ( value == 3 );
			}
		}// end RadioButtonNo プロパティ

		/// <summary>
		/// SetFlowVolumeContextPanel 風量値初期化関数
		/// </summary>
		private void InitParam()
		{
			if( this.ductMode )
			{
				// Only ductMode changes these texts; otherwise they keep their resource values.
				this.textBoxWithHeadlineFlowVolume.FormatString = "{0:#,##0.#} m³/h";
				this.textBoxWithHeadlineFlowVolume.LabelText = "風量";
				this.checkBoxFlow.Text = "流れを自動調整して風量を設定する";
			}

			if( this.panel != null )
			{
				// Runs before bStarted is set, yet radio and check-box changes here are still
				// written back through their own handlers.
				this.RadioButtonNo = this.panel.RadioButtonNo;
				this.SetFlow = this.panel.SetFlow;
                this.textBoxWithHeadlineFlowVolume.Text = this.panel.FlowVolumeString;
			}

			this.bStarted = true;
		}// end InitParam()

		/// <summary>
		/// 風向ラジオボタンの変更があった時の処理（RadioButtonChangeイベントの記述）
		/// </summary>
		private void RadioButtonChanged()
		{
			// The volume field and the auto-adjust box are usable only while "set" is chosen;
			// "clear" and "show" disable both.
			this.textBoxWithHeadlineFlowVolume.Enabled = radioButtonSet.Checked; // 風量ボタン
            this.checkBoxFlow.Enabled = radioButtonSet.Checked;
			if( this.panel != null )
			{
				this.panel.RadioButtonNo = this.RadioButtonNo;
			}
		}

		private void textBoxWithHeadlineFlowVolume_TextChanged(object sender, System.EventArgs e)
		{
			if( bStarted )
			{
				if( this.panel != null )
				{
					this.panel.FlowVolumeString = this.textBoxWithHeadlineFlowVolume.Text;
				}
			}
		}

		/// <summary>
		/// Both the Set and the Show buttons raise this handler.
		/// </summary>
		private void radioButtonSet_CheckedChanged(object sender, System.EventArgs e)
		{
			RadioButtonChanged();
		}

        private void checkBoxFlow_CheckedChanged(object sender, System.EventArgs e)
        {
            // Unlike the text handler, this one is not gated by bStarted.
            if (this.panel != null) { this.panel.SetFlow = this.SetFlow; }
        }

		private void radioButtonClear_CheckedChanged(object sender, System.EventArgs e)
		{
			RadioButtonChanged();
		}


	} // end class SetFlowVolumeContextPanel
}
