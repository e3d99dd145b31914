/*
 * Provides a form panel for numbering ports: a serial number spin box, a limit box for that
 * number, a length box and two check boxes, exposed as typed properties. Increment and Decrement
 * step the serial number. Increment wraps back to 1 at the limit, and Decrement stops at 1.
 * AcquireParameters and UpdateParameters copy the length and the two check states between the
 * panel and the shared Parameters store under fixed keys; the serial number and the limit are not
 * touched by them. UpdateEnable disables the duct check box and the length box while the single
 * box is checked; it runs after loading and on each toggle.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;


namespace ValleLia.Commands.General
{
	/// <summary>
	/// 登録用接続口の作成に関するパネルです。
	/// </summary>
	public class ConnectingPortCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Serial number box; the designer gives it an up/down range of 1 to 20.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox numericUpDown1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineLength;
		private System.Windows.Forms.CheckBox checkBoxDuct;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Limit for Increment: a value of 0 turns the wrap-around off, while any other value makes
		/// the number restart at 1 once it is reached.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox numericUpDownMax;
		private System.Windows.Forms.CheckBox checkBoxSingle;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ConnectingPortCreatePanel()
		{
			//
			// この呼び出しはデザイナ用で必要です。
			//
			InitializeComponent();
			
			DpiHelper.SetupDefaultFont(this);

			this.Text = "登録用接続口の設定";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
			GC.KeepAlive(this);
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナのサポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectingPortCreatePanel));
			this.numericUpDown1 = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonReset = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxDuct = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.numericUpDownMax = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxSingle = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// numericUpDown1
			// 
			resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
			this.numericUpDown1.Name = "numericUpDown1";
			this.numericUpDown1.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDown;
			this.numericUpDown1.UpDownMaximum = 20;
			this.numericUpDown1.UpDownMinimum = 1;
			this.numericUpDown1.ValueType = ValleLia.Forms.Controls.ValueType.String;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click);
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxDuct
			// 
			resources.ApplyResources(this.checkBoxDuct, "checkBoxDuct");
			this.checkBoxDuct.Name = "checkBoxDuct";
			this.checkBoxDuct.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// numericUpDownMax
			// 
			resources.ApplyResources(this.numericUpDownMax, "numericUpDownMax");
			this.numericUpDownMax.Name = "numericUpDownMax";
			this.numericUpDownMax.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDown;
			this.numericUpDownMax.UpDownMaximum = 20;
			this.numericUpDownMax.ValueType = ValleLia.Forms.Controls.ValueType.String;
			// 
			// checkBoxSingle
			// 
			resources.ApplyResources(this.checkBoxSingle, "checkBoxSingle");
			this.checkBoxSingle.Name = "checkBoxSingle";
			this.checkBoxSingle.UseVisualStyleBackColor = true;
			this.checkBoxSingle.CheckedChanged += new System.EventHandler(this.checkBoxSingle_CheckedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxSingle);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numericUpDownMax);
			this.Controls.Add(this.checkBoxDuct);
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.numericUpDown1);
			this.Name = "ConnectingPortCreatePanel";
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		public int No {
			get {
				int no = numericUpDown1.ValueInteger;
				// GC.KeepAlive keeps the panel reachable until the control read above has
				// returned; the other members end the same way.
				GC.KeepAlive(this);
				return no;
			}
			set {
				numericUpDown1.ValueInteger = value;
				GC.KeepAlive(this);
			}
		}
		public double Length {
			get {
				double length = textBoxWithHeadlineLength.ValueDouble;
				GC.KeepAlive(this);
				return length;
			}
			set {
				textBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		
		public bool DuctMode {
			get {
				bool ductMode = checkBoxDuct.Checked;
				GC.KeepAlive(this);
				return ductMode;
			}
			set {
				checkBoxDuct.Checked = value;
				GC.KeepAlive(this);
			}
		}
		
		public bool SingleMode {
			get {
				bool singleMode = checkBoxSingle.Checked;
				GC.KeepAlive(this);
				return singleMode;
			}
			set {
				checkBoxSingle.Checked = value;
				GC.KeepAlive(this);
			}
		}
		
		private void UpdateEnable()
		{
			// Only Enabled changes, so checkBoxDuct keeps its Checked value and DuctMode still
			// reports it while disabled.
			checkBoxDuct.Enabled = checkBoxSingle.Checked == false;
			textBoxWithHeadlineLength.Enabled = checkBoxSingle.Checked == false;
			GC.KeepAlive(this);
		}
		
		// 通し番号をリセットする（外部向けメソッド）
		public void ResetNo()
		{
			numericUpDown1.ValueInteger = 1;
			GC.KeepAlive(this);
		}
		
		// 指定の通し番号でアップ（最大で戻る）する（外部向けメソッド）
		public void Increment()
		{
			// もし最大ならば最小に戻す。
			if ((numericUpDownMax.ValueInteger != 0) && (numericUpDown1.ValueInteger >= numericUpDownMax.ValueInteger)) {
				// Example: limit 5 and number 5 gives 1, not 6. A number already above the limit,
				// such as 7 with limit 5, also restarts at 1.
				numericUpDown1.ValueInteger = 1;
			} else {
				// Reached when the limit is 0 or the number is below it; the step and the upper
				// bound come from the box itself.
				numericUpDown1.UpButton();
			}
			GC.KeepAlive(this);
		}
		
		// 通し番号をダウン（最小で止まる）する（外部向けメソッド）
		public void Decrement()
		{
			// Any value under 2, including 0 or a negative value, is set to 1, so Decrement never
			// yields less than 1.
			if (numericUpDown1.ValueInteger < 2) {
				numericUpDown1.ValueInteger = 1;
			} else {
				numericUpDown1.DownButton();
			}
			GC.KeepAlive(this);
		}

		// このパネルの設定項目をパラメータから読みとってパネルに設定する。
		public virtual void AcquireParameters()
		{
			string key;
			key = "CmdPanel.General.ConnectingPortCreatePanel.Length";
			// The three keys here must match those in UpdateParameters, or saved values are not
			// read back.
			Length = Parameters.get_Double(key);
			
			key = "CmdPanel.General.ConnectingPortCreatePanel.DuctMode";
			DuctMode = Parameters.get_Boolean(key);
			
			key = "CmdPanel.General.ConnectingPortCreatePanel.SingleMode";
			SingleMode = Parameters.get_Boolean(key);
			
			// A CheckBox raises CheckedChanged only when Checked actually changes, so if the
			// stored SingleMode equals the current state no event fires; this call refreshes the
			// enable states in either case.
			UpdateEnable();
		}
		
		// このパネルの設定項目をパネルから読みパラメタに記録する。
		public virtual void UpdateParameters()
		{
			string key;
			key = "CmdPanel.General.ConnectingPortCreatePanel.Length";
			// Writes the same three keys that AcquireParameters reads.
			Parameters.set_Double(key, Length);
			
			key = "CmdPanel.General.ConnectingPortCreatePanel.DuctMode";
			Parameters.set_Boolean(key, DuctMode);
			
			key = "CmdPanel.General.ConnectingPortCreatePanel.SingleMode";
			Parameters.set_Boolean(key, SingleMode);
			GC.KeepAlive(this);
		}

		public void buttonReset_Click(object sender, System.EventArgs e)
		{
			// The reset button sets the serial number back to 1 through the same method that
			// callers use.
			ResetNo();
		}

		public void pictureBox1_Click(object sender, System.EventArgs e)
		{
		}

		public void checkBoxSingle_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps the duct and length controls disabled for exactly as long as the single box is
			// checked.
			UpdateEnable();
		}
	}
}
