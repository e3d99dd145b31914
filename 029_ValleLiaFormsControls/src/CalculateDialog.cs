/*
 * Calculator dialog in which the user edits an arithmetic expression in a value box. Each edit is
 * evaluated with StringConvert.Calculate, and when it parses without error the result is shown in
 * the answer label and stored in the public Value field. Keypad buttons write characters into the
 * box's selection, while the step buttons evaluate the expression, add or subtract 1, 10, 100 or
 * 1000, and can truncate the result. The caller sets Value before showing the form; Load copies it
 * into the box, and closing with OK passes the last good Value to Selected. The round checkbox
 * state is read at Load and written back on close under one shared Application.Parameters key.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Application = ValleLia.Application;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ダイアログ のダイアログ サマリーです。
	/// </summary>
	public class CalculateDialog : System.Windows.Forms.Form
	{
		private FlatButton buttonCancel;
		private FlatButton button7;
		private System.Windows.Forms.Label labelAns;
		private ValueBox valueBox;
		private FlatButton button8;
		private FlatButton button9;
		private FlatButton button4;
		private FlatButton button5;
		private FlatButton button1;
		private FlatButton button6;
		private FlatButton button2;
		private FlatButton button3;
		private FlatButton button0;
		private FlatButton buttonTen;
		private FlatButton buttonWaru;
		private FlatButton buttonKakeru;
		private FlatButton buttonHiku;
		private FlatButton buttonTasu;
		private FlatButton buttonClear;
		private FlatButton buttonLeft;
		private FlatButton buttonRight;
		private System.Windows.Forms.GroupBox groupBox1;
		private FlatButton buttonMinus1;
		private FlatButton buttonMinus10;
		private FlatButton buttonMinus100;
		private FlatButton buttonMinus1000;
		private FlatButton buttonAdd1;
		private FlatButton buttonAdd10;
		private FlatButton buttonAdd100;
		private FlatButton buttonAdd1000;
		private CheckBox checkBoxRound;
		private FlatButton buttonOK;
		private FlatButton buttonBackSpace;
		private FlatButton buttonCopy;
		private FlatButton buttonPaste;
		private MiniTitle miniTitle;
		/// <summary>
		/// 必要なデザイナ変数。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CalculateDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// シェルのフォントを使用する
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			// Runs before the two font overrides below, which read the FontFamily the controls
			// have after this call and change only size and style.
			Application.DpiHelper.SetupDefaultFont(this);

			this.labelAns.Font = new Font(this.labelAns.Font.FontFamily, 10, FontStyle.Bold);
			this.valueBox.Font = new Font(this.valueBox.Font.FontFamily, 12);
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalculateDialog));
			this.labelAns = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxRound = new ValleLia.Forms.Controls.CheckBox();
			this.buttonMinus1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonMinus10 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonMinus100 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonMinus1000 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAdd1 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAdd10 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAdd100 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAdd1000 = new ValleLia.Forms.Controls.FlatButton();
			this.button2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonTen = new ValleLia.Forms.Controls.FlatButton();
			this.button0 = new ValleLia.Forms.Controls.FlatButton();
			this.button1 = new ValleLia.Forms.Controls.FlatButton();
			this.button4 = new ValleLia.Forms.Controls.FlatButton();
			this.button3 = new ValleLia.Forms.Controls.FlatButton();
			this.button6 = new ValleLia.Forms.Controls.FlatButton();
			this.button5 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonTasu = new ValleLia.Forms.Controls.FlatButton();
			this.buttonHiku = new ValleLia.Forms.Controls.FlatButton();
			this.buttonRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonLeft = new ValleLia.Forms.Controls.FlatButton();
			this.buttonKakeru = new ValleLia.Forms.Controls.FlatButton();
			this.buttonPaste = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCopy = new ValleLia.Forms.Controls.FlatButton();
			this.buttonBackSpace = new ValleLia.Forms.Controls.FlatButton();
			this.buttonClear = new ValleLia.Forms.Controls.FlatButton();
			this.buttonWaru = new ValleLia.Forms.Controls.FlatButton();
			this.button9 = new ValleLia.Forms.Controls.FlatButton();
			this.button8 = new ValleLia.Forms.Controls.FlatButton();
			this.valueBox = new ValleLia.Forms.Controls.ValueBox();
			this.miniTitle = new ValleLia.Forms.Controls.MiniTitle();
			this.button7 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCancel = new ValleLia.Forms.Controls.FlatButton();
			this.buttonOK = new ValleLia.Forms.Controls.FlatButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelAns
			// 
			this.labelAns.BackColor = System.Drawing.Color.DarkBlue;
			this.labelAns.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelAns.ForeColor = System.Drawing.Color.White;
			resources.ApplyResources(this.labelAns, "labelAns");
			this.labelAns.Name = "labelAns";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.checkBoxRound);
			this.groupBox1.Controls.Add(this.buttonMinus1);
			this.groupBox1.Controls.Add(this.buttonMinus10);
			this.groupBox1.Controls.Add(this.buttonMinus100);
			this.groupBox1.Controls.Add(this.buttonMinus1000);
			this.groupBox1.Controls.Add(this.buttonAdd1);
			this.groupBox1.Controls.Add(this.buttonAdd10);
			this.groupBox1.Controls.Add(this.buttonAdd100);
			this.groupBox1.Controls.Add(this.buttonAdd1000);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBoxRound
			// 
			resources.ApplyResources(this.checkBoxRound, "checkBoxRound");
			this.checkBoxRound.Name = "checkBoxRound";
			this.checkBoxRound.NoFocus = true;
			// 
			// buttonMinus1
			// 
			resources.ApplyResources(this.buttonMinus1, "buttonMinus1");
			this.buttonMinus1.FlatStyle = false;
			this.buttonMinus1.Name = "buttonMinus1";
			this.buttonMinus1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonMinus1.ButtonClick += new System.EventHandler(this.buttonMinus1_Click);
			// 
			// buttonMinus10
			// 
			resources.ApplyResources(this.buttonMinus10, "buttonMinus10");
			this.buttonMinus10.FlatStyle = false;
			this.buttonMinus10.Name = "buttonMinus10";
			this.buttonMinus10.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonMinus10.ButtonClick += new System.EventHandler(this.buttonMinus10_Click);
			// 
			// buttonMinus100
			// 
			resources.ApplyResources(this.buttonMinus100, "buttonMinus100");
			this.buttonMinus100.FlatStyle = false;
			this.buttonMinus100.Name = "buttonMinus100";
			this.buttonMinus100.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonMinus100.ButtonClick += new System.EventHandler(this.buttonMinus100_Click);
			// 
			// buttonMinus1000
			// 
			resources.ApplyResources(this.buttonMinus1000, "buttonMinus1000");
			this.buttonMinus1000.FlatStyle = false;
			this.buttonMinus1000.Name = "buttonMinus1000";
			this.buttonMinus1000.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonMinus1000.ButtonClick += new System.EventHandler(this.buttonMinus1000_Click);
			// 
			// buttonAdd1
			// 
			resources.ApplyResources(this.buttonAdd1, "buttonAdd1");
			this.buttonAdd1.FlatStyle = false;
			this.buttonAdd1.Name = "buttonAdd1";
			this.buttonAdd1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd1.ButtonClick += new System.EventHandler(this.buttonAdd1_Click);
			// 
			// buttonAdd10
			// 
			resources.ApplyResources(this.buttonAdd10, "buttonAdd10");
			this.buttonAdd10.FlatStyle = false;
			this.buttonAdd10.Name = "buttonAdd10";
			this.buttonAdd10.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd10.ButtonClick += new System.EventHandler(this.buttonAdd10_Click);
			// 
			// buttonAdd100
			// 
			resources.ApplyResources(this.buttonAdd100, "buttonAdd100");
			this.buttonAdd100.FlatStyle = false;
			this.buttonAdd100.Name = "buttonAdd100";
			this.buttonAdd100.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd100.ButtonClick += new System.EventHandler(this.buttonAdd100_Click);
			// 
			// buttonAdd1000
			// 
			resources.ApplyResources(this.buttonAdd1000, "buttonAdd1000");
			this.buttonAdd1000.FlatStyle = false;
			this.buttonAdd1000.Name = "buttonAdd1000";
			this.buttonAdd1000.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd1000.ButtonClick += new System.EventHandler(this.buttonAdd1000_Click);
			// 
			// button2
			// 
			resources.ApplyResources(this.button2, "button2");
			this.button2.FlatStyle = false;
			this.button2.Name = "button2";
			this.button2.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button2.ButtonClick += new System.EventHandler(this.button2_Click);
			// 
			// buttonTen
			// 
			resources.ApplyResources(this.buttonTen, "buttonTen");
			this.buttonTen.FlatStyle = false;
			this.buttonTen.Name = "buttonTen";
			this.buttonTen.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonTen.ButtonClick += new System.EventHandler(this.buttonTen_Click);
			// 
			// button0
			// 
			resources.ApplyResources(this.button0, "button0");
			this.button0.FlatStyle = false;
			this.button0.Name = "button0";
			this.button0.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button0.ButtonClick += new System.EventHandler(this.button0_Click);
			// 
			// button1
			// 
			resources.ApplyResources(this.button1, "button1");
			this.button1.FlatStyle = false;
			this.button1.Name = "button1";
			this.button1.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button1.ButtonClick += new System.EventHandler(this.button1_Click);
			// 
			// button4
			// 
			resources.ApplyResources(this.button4, "button4");
			this.button4.FlatStyle = false;
			this.button4.Name = "button4";
			this.button4.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button4.ButtonClick += new System.EventHandler(this.button4_Click);
			// 
			// button3
			// 
			resources.ApplyResources(this.button3, "button3");
			this.button3.FlatStyle = false;
			this.button3.Name = "button3";
			this.button3.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button3.ButtonClick += new System.EventHandler(this.button3_Click);
			// 
			// button6
			// 
			resources.ApplyResources(this.button6, "button6");
			this.button6.FlatStyle = false;
			this.button6.Name = "button6";
			this.button6.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button6.ButtonClick += new System.EventHandler(this.button6_Click);
			// 
			// button5
			// 
			resources.ApplyResources(this.button5, "button5");
			this.button5.FlatStyle = false;
			this.button5.Name = "button5";
			this.button5.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button5.ButtonClick += new System.EventHandler(this.button5_Click);
			// 
			// buttonTasu
			// 
			resources.ApplyResources(this.buttonTasu, "buttonTasu");
			this.buttonTasu.FlatStyle = false;
			this.buttonTasu.Name = "buttonTasu";
			this.buttonTasu.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonTasu.ButtonClick += new System.EventHandler(this.buttonTasu_Click);
			// 
			// buttonHiku
			// 
			resources.ApplyResources(this.buttonHiku, "buttonHiku");
			this.buttonHiku.FlatStyle = false;
			this.buttonHiku.Name = "buttonHiku";
			this.buttonHiku.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonHiku.ButtonClick += new System.EventHandler(this.buttonHiku_Click);
			// 
			// buttonRight
			// 
			resources.ApplyResources(this.buttonRight, "buttonRight");
			this.buttonRight.FlatStyle = false;
			this.buttonRight.Name = "buttonRight";
			this.buttonRight.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonRight.ButtonClick += new System.EventHandler(this.buttonRight_Click);
			// 
			// buttonLeft
			// 
			resources.ApplyResources(this.buttonLeft, "buttonLeft");
			this.buttonLeft.FlatStyle = false;
			this.buttonLeft.Name = "buttonLeft";
			this.buttonLeft.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonLeft.ButtonClick += new System.EventHandler(this.buttonLeft_Click);
			// 
			// buttonKakeru
			// 
			resources.ApplyResources(this.buttonKakeru, "buttonKakeru");
			this.buttonKakeru.FlatStyle = false;
			this.buttonKakeru.Name = "buttonKakeru";
			this.buttonKakeru.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonKakeru.ButtonClick += new System.EventHandler(this.buttonKakeru_Click);
			// 
			// buttonPaste
			// 
			resources.ApplyResources(this.buttonPaste, "buttonPaste");
			this.buttonPaste.FlatStyle = false;
			this.buttonPaste.Name = "buttonPaste";
			this.buttonPaste.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonPaste.ButtonClick += new System.EventHandler(this.buttonPaste_Click);
			// 
			// buttonCopy
			// 
			resources.ApplyResources(this.buttonCopy, "buttonCopy");
			this.buttonCopy.FlatStyle = false;
			this.buttonCopy.Name = "buttonCopy";
			this.buttonCopy.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonCopy.ButtonClick += new System.EventHandler(this.buttonCopy_Click);
			// 
			// buttonBackSpace
			// 
			resources.ApplyResources(this.buttonBackSpace, "buttonBackSpace");
			this.buttonBackSpace.FlatStyle = false;
			this.buttonBackSpace.Name = "buttonBackSpace";
			this.buttonBackSpace.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonBackSpace.ButtonClick += new System.EventHandler(this.buttonBackSpace_Click);
			// 
			// buttonClear
			// 
			resources.ApplyResources(this.buttonClear, "buttonClear");
			this.buttonClear.FlatStyle = false;
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonClear.ButtonClick += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonWaru
			// 
			resources.ApplyResources(this.buttonWaru, "buttonWaru");
			this.buttonWaru.FlatStyle = false;
			this.buttonWaru.Name = "buttonWaru";
			this.buttonWaru.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonWaru.ButtonClick += new System.EventHandler(this.buttonWaru_Click);
			// 
			// button9
			// 
			resources.ApplyResources(this.button9, "button9");
			this.button9.FlatStyle = false;
			this.button9.Name = "button9";
			this.button9.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button9.ButtonClick += new System.EventHandler(this.button9_Click);
			// 
			// button8
			// 
			resources.ApplyResources(this.button8, "button8");
			this.button8.FlatStyle = false;
			this.button8.Name = "button8";
			this.button8.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button8.ButtonClick += new System.EventHandler(this.button8_Click);
			// 
			// valueBox
			// 
			resources.ApplyResources(this.valueBox, "valueBox");
			this.valueBox.Name = "valueBox";
			this.valueBox.ValueChanged += new System.EventHandler(this.ValueBox_ValueChanged);
			// 
			// miniTitle
			// 
			resources.ApplyResources(this.miniTitle, "miniTitle");
			this.miniTitle.Name = "miniTitle";
			// 
			// button7
			// 
			resources.ApplyResources(this.button7, "button7");
			this.button7.FlatStyle = false;
			this.button7.Name = "button7";
			this.button7.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.button7.ButtonClick += new System.EventHandler(this.button7_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.FlatStyle = false;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonCancel.ButtonClick += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.FlatStyle = false;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonOK.ButtonClick += new System.EventHandler(this.buttonOK_Click);
			// 
			// CalculateDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.buttonTen);
			this.Controls.Add(this.button0);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.button4);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.button6);
			this.Controls.Add(this.button5);
			this.Controls.Add(this.buttonTasu);
			this.Controls.Add(this.buttonHiku);
			this.Controls.Add(this.buttonRight);
			this.Controls.Add(this.buttonLeft);
			this.Controls.Add(this.buttonKakeru);
			this.Controls.Add(this.buttonPaste);
			this.Controls.Add(this.buttonCopy);
			this.Controls.Add(this.buttonBackSpace);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonWaru);
			this.Controls.Add(this.button9);
			this.Controls.Add(this.button8);
			this.Controls.Add(this.valueBox);
			this.Controls.Add(this.miniTitle);
			this.Controls.Add(this.labelAns);
			this.Controls.Add(this.button7);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalculateDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.CalculateDialog_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        #region プロパティ
        /// <summary>
        /// Set on the first OnClosed pass, so Selected is raised at most once for this form.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Used for both input and output: set by the caller before showing, copied into the box on
        /// Load, then replaced by each successfully evaluated result as text.
        /// </summary>
        public string Value;
        #endregion

        #region イベント
        /// <summary>選択時イベント</summary>
        public event SelectedValueEventHandler Selected;
        #endregion
        #region メソッド
        /// <summary>
        /// Enter and Escape close the form as OK and Cancel, even while the value box has focus.
        /// Returning true stops further handling of those keys; any other key goes to the base
        /// class.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if(keyData == Keys.Return)
            {
                DialogResult = DialogResult.OK;
                Close();
                return true;
            }
            if(keyData == Keys.Escape)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown (e);
            // Registered as a drop-down only once the form is shown; OnClosed removes it again.
            Application.FormManager.AddDropDown(this);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);
            Application.FormManager.Remove(this);

            if(!closed)
            {
                closed = true;
                // Raised only for OK. Value is the last expression that evaluated without error,
                // so after a failed edit it can differ from the text in the box.
                if(DialogResult == DialogResult.OK && this.Selected != null)
                    this.Selected(this, new SelectedValueEventArgs(Value));
            }
            // Saved on every close, OK or Cancel, under the key that CalculateDialog_Load reads.
            Application.Parameters.Set("CalculateDialog_Load.checkBoxRound", checkBoxRound.Checked);
        }
        #endregion

        #region イベントハンドラ
        /// <summary>
        /// Re-evaluates the whole expression on every change. For example, "2*(3+4)" shows 14. On
        /// an error such as "2*(" the label and Value keep their previous result.
        /// </summary>
        private void ValueBox_ValueChanged(object sender, EventArgs e)
        {
            bool isError = false;
            double result = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError);
            if(!isError)
            {
                Value = result.ToString();
                labelAns.Text = result.ToString();
            }
        }
        private void CalculateDialog_Load(object sender, EventArgs e)
        {
            checkBoxRound.Checked = Application.Parameters.Get<System.Boolean>("CalculateDialog_Load.checkBoxRound");
            // Loads the caller's preset Value into the box as the starting expression.
            this.valueBox.Value = Value;
        }
        /// <summary>
        /// Each digit, operator, parenthesis and decimal-point handler writes one character to the
        /// box's SelectedText, at the current selection.
        /// </summary>
        private void button1_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "1";
        }

        private void button0_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "0";
        }

        private void button2_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "2";
        }

        private void button3_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "3";
        }

        private void button4_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "4";
        }

        private void button5_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "5";
        }

        private void button6_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "6";
        }

        private void button7_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "7";
        }

        private void button8_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "8";
        }

        private void button9_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "9";
        }

        private void buttonWaru_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "/";
        }

        private void buttonKakeru_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "*";
        }

        private void buttonHiku_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "-";
        }

        private void buttonTasu_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "+";
        }

        private void buttonClear_Click (object sender, EventArgs e)
        {
            // Empties the expression; the label and Value keep their last result.
            this.valueBox.Value = "";
        }

        private void buttonLeft_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = "(";
        }

        private void buttonRight_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = ")";
        }

        private void buttonTen_Click (object sender, EventArgs e)
        {
            this.valueBox.SelectedText = ".";
        }

        /// <summary>
        /// The error flag is not checked before stepping. With rounding on, the int cast truncates
        /// toward zero: 2.7 + 1 = 3.7 becomes 3. A result of exactly 0 skips the cast.
        /// </summary>
        private void buttonAdd1_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) + 1;
            if(checkBoxRound.Checked && value != 0)
            {
                value = (int)value;
            }

            this.valueBox.Value = value.ToString();
            // Selecting all lets the next keypad press replace the stepped value.
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// With rounding on, the result is truncated toward zero to a multiple of 10. For example,
        /// 47 + 10 = 57 gives 5.7, then 5, then 50, and -47 + 10 = -37 becomes -30.
        /// </summary>
        private void buttonAdd10_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) + 10;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 10)) * 10;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// Same as the ±10 step, but truncating to a multiple of 100: 250 + 100 = 350 becomes 300.
        /// </summary>
        private void buttonAdd100_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) + 100;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 100)) * 100;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// Truncates to a multiple of 1000 when rounding is on: 1500 + 1000 = 2500 becomes 2000.
        /// </summary>
        private void buttonAdd1000_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) + 1000;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 1000)) * 1000;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// Subtracting 1 with rounding on truncates toward zero: 2.5 - 1 = 1.5 becomes 1.
        /// </summary>
        private void buttonMinus1_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) - 1;
            if(checkBoxRound.Checked && value != 0)
            {
                value = (int)value;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// With rounding on, 47 - 10 = 37 becomes 30.
        /// </summary>
        private void buttonMinus10_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) - 10;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 10)) * 10;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        private void buttonMinus100_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) - 100;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 100)) * 100;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        private void buttonMinus1000_Click (object sender, EventArgs e)
        {
            bool isError = false;
            double value = ValleLia.Math.StringConvert.Calculate(this.valueBox.Value, out isError) - 1000;
            if(checkBoxRound.Checked && value != 0)
            {
                value = ((int)(value / 1000)) * 1000;
            }

            this.valueBox.Value = value.ToString();
            this.valueBox.SelectAll();
        }

        /// <summary>
        /// Same result as pressing Enter.
        /// </summary>
        private void buttonOK_Click (object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void buttonCancel_Click (object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Deletes the selection if there is one; otherwise removes the character left of the
        /// caret. For example, "123" with the caret at 2 becomes "13" with the caret at 1. With the
        /// caret at 0 nothing changes.
        /// </summary>
        private void buttonBackSpace_Click (object sender, EventArgs e)
        {
            if(this.valueBox.SelectionLength > 0)
            {
                this.valueBox.SelectedText = "";
            }
            else
            {
                int cursor = this.valueBox.SelectionStart;
                if ( cursor > 0 )
                {
                    string value = "";
                    // With the caret at 1 there is no text before the deleted character, so the
                    // prefix stays empty.
                    if(cursor > 1 )
                        value = this.valueBox.Value.Substring(0, cursor - 1);
                    if(this.valueBox.Value.Length > cursor )
                        value += this.valueBox.Value.Substring(cursor);
                    this.valueBox.Value = value;
                    // Moves the caret back to where the deleted character was, because the text
                    // was rebuilt.
                    this.valueBox.SelectionStart = cursor - 1;
                    this.valueBox.SelectionLength = 0;
                }
            }
        }

        /// <summary>
        /// Copy and Paste act on the value box's own selection and the clipboard.
        /// </summary>
        private void buttonCopy_Click (object sender, EventArgs e)
        {
            this.valueBox.Copy();
        }

        private void buttonPaste_Click (object sender, EventArgs e)
        {
            this.valueBox.Paste();
        }
        #endregion

    }
}
