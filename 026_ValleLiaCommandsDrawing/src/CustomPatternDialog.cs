/*
 * Dialog form for entering a named custom line pattern as a list of numbers, with a live preview.
 * Changes to the pattern text or the scale combo invalidate the preview box, and its Paint handler
 * parses and checks the text, then draws either a dashed line scaled from millimetres to screen
 * pixels or a red error message. On OK, OnClosing repeats the same range checks and also rejects a
 * name used by another pattern, keeping the dialog open. The caller must set Patterns,
 * CustomPatterns and CurrentID before OK is pressed, since the duplicate check reads them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// 拡張線種のダイアログ を表します。
	/// </summary>
	public class CustomPatternDialog : System.Windows.Forms.Form, IMoveFocusByEnterKey
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline name;
		private ValleLia.Forms.Controls.TextBoxWithHeadline pattern;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline imageScale;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PictureBox patternImage;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 線種のリストを取得
		/// </summary>
		public ValleLia.Tools.Patterns Patterns = null;

		/// <summary>
		/// 拡張線種のリストを取得
		/// </summary>
		public ValleLia.Tools.CustomPatterns CustomPatterns;

		/// <summary>
		/// 現在編集中の線種
		/// </summary>
		public short CurrentID;

		public CustomPatternDialog()
		{
			try {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				//Valuelist の値
				ValueList l = ValleLia.Application.ValueLists["PatternImageScale"];
				// If the value list is missing, the scale combo stays empty and no default scale
				// is set.
				if (l != null) {
					imageScale.Items.AddRange(l.GetValueArray());
                    this.imageScale.ValueDouble = 100.0;
				}

				GC.KeepAlive(this);
			} catch (Exception) {
				// A failure part-way through construction releases the half-built form before the
				// exception is rethrown.
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				if (disposing) {
					if (components != null) {
						components.Dispose();
					}
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomPatternDialog));
            name = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            label1 = new System.Windows.Forms.Label();
            pattern = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            label2 = new System.Windows.Forms.Label();
            imageScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            label3 = new System.Windows.Forms.Label();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            patternImage = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.patternImage)).BeginInit();
            this.SuspendLayout();
            // 
            // name
            // 
            resources.ApplyResources(this.name, "name");
            this.name.Name = "name";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pattern
            // 
            resources.ApplyResources(this.pattern, "pattern");
            this.pattern.Name = "pattern";
            this.pattern.TextChanged += new EventHandler(Pattern_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // imageScale
            // 
            this.imageScale.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.imageScale, "imageScale");
            this.imageScale.Name = "imageScale";
            this.imageScale.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.imageScale.SelectedIndexChanged += new EventHandler(ImageScale_SelectedIndexChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // patternImage
            // 
            resources.ApplyResources(this.patternImage, "patternImage");
            this.patternImage.Name = "patternImage";
            this.patternImage.TabStop = false;
            this.patternImage.Paint += new PaintEventHandler(PatternImage_Paint);
            // 
            // CustomPatternDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.patternImage);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.imageScale);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pattern);
            this.Controls.Add(this.name);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomPatternDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(CustomPatternDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.patternImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion // Windows フォーム デザイナで生成されたコード

		//--- イベント処理
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);

			// Only an OK close is validated; Cancel or the close box always lets the form close.
			if (this.DialogResult != DialogResult.OK) {
				e.Cancel = false;
				return;
			}

			string msg = null;

			if (this.PatternName.Length == 0) msg = "名前を入力してください。";
			else if (this.pattern.Text.Length == 0) msg = "パターンを入力してください。";
			else {
				float[] array = Pattern;
				int l = array.Length;
				// Patterns come in dash/gap pairs, so the count must be even and at least 2, and
				// each value must lie in [0.1, 1000).
				if (l >= 2 && l % 2 == 0) {
					int error = 0;
					for (int i = 0; i < l; i++) {
						if (array[i] < 0.1 || array[i] >= 1000f) {
							error = 2;
							break;
						}
					}
					if (error == 0) {
						short n = Patterns.Find(PatternName);
						// A result of 0 from the built-in patterns sends the search on to the
						// custom patterns.
						if (n == 0) n = CustomPatterns.Find(PatternName);
						// A match equal to CurrentID is the pattern being edited, so renaming it
						// to its own name is allowed.
						if (n > 0 && n != CurrentID) {
							msg = "同じ線種が既に存在しています。\n名前が同じ線種は作成できません。";
						}
					} else {
						msg = "パターンの値が不正です。";
					}
				} else {
					msg = "パターンの値が不正です。";
				}
			}

			if (!string.IsNullOrEmpty(msg)) {
				ValleLia.Application.MessageBox.Show(msg,
					 this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Cancelling the close keeps the dialog open so the user can correct the input.
				e.Cancel = true;
			} else {
				e.Cancel = false;
			}
		}

		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Both text boxes go into group 0, so Enter moves focus from the name box to the
			// pattern box.
			list.Add(name, 0);
			list.Add(pattern, 0);
		}

		//---

		/// <summary>
		/// 線種を取得・設定
		/// </summary>
		public string PatternName
		{
			get {
				string r = name.Text;
				GC.KeepAlive(this);
				return r;
			}
			set {
				name.Text = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// パターンを取得・設定
		/// </summary>
		public float[] Pattern
		{
			get {
				// The text is parsed again on every read, so the validation and the preview always
				// see the current text.
				float[] r = StringConvert.ToSingleArray(pattern.Text);
				GC.KeepAlive(this);
				return r;
			}
			set {
				pattern.Text = StringConvert.ToString(value);
				GC.KeepAlive(this);
			}
		}

		//---

		private void Pattern_TextChanged(object sender, System.EventArgs e)
		{
			this.patternImage.Invalidate();
			GC.KeepAlive(this);
		}

		private void ImageScale_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.patternImage.Invalidate();
			GC.KeepAlive(this);
		}

		private void PatternImage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			float[] v = Pattern;

			int error = 0;
			// Error 1 means a wrong count of values and error 2 means a value out of range; each
			// gets its own message below.
			if (v.Length >= 2 && v.Length % 2 == 0) {
				for (int i = 0; i < v.Length; i++) {
					if (v[i] < 0.1 || v[i] >= 1000f) {
						error = 2;
						break;
					}
				}
			} else {
				error = 1;
			}

			RectangleF r = (RectangleF)patternImage.ClientRectangle;

			if (error == 0) {
				double unitInch = (double)e.Graphics.DpiX / 25.4f; //1ミリの画面上のピクセル数
				// Millimetres become pixels at the chosen percentage; at 96 DPI and 100%, s = 96 /
				// 25.4 ≈ 3.78, so a 2 mm dash becomes about 7.6 px.
				float s = (float)(imageScale.ValueDouble / 100.0 * unitInch);
				for (int i = 0; i < v.Length; i++) v[i] = (float)(v[i] * s);

				//1.0未満は1に初期化
				for (int i = 0; i < v.Length; i += 2) {
					float v1 = v[i];
					// A dash shorter than one pixel is raised to 1 and the gap after it gives up
					// the difference, keeping the pair length: dash 0.4 and gap 3.0 become 1.0 and
					// 2.4. If the gap is not longer than the shortfall, the pair is left as it is.
					if (v1 < 1.0) {
						int j = i + 1;
						float v2 = v[j];
						double wari = 1.0 - v1;
						if (v2 > wari) {
							v[j] = (float)(v2 - wari);
							v[i] = 1.0f;
						}
					}
				}

				Pen p = new Pen(patternImage.ForeColor);
				p.DashPattern = v;

				float y;
				// The line is drawn 5 pixels below the top of the preview box.
				y = r.Y + 5;
				e.Graphics.DrawLine(p, r.X, y, r.Right, y);
				p.Dispose();
			} else {
				string mes;
				if (error == 1) {
					mes = "パターンに、カンマ(,)で区切られた２つ以上で偶数個の数値を入力してください。";
				} else {
					mes = "0.1未満または1000以上の数値は使用できません。";
				}
				Brush b = new SolidBrush(Color.Red);
				e.Graphics.DrawString(mes, patternImage.Font, b, r);
				b.Dispose();
			}

			GC.KeepAlive(this);
		}

		private void CustomPatternDialog_Load(object sender, EventArgs e)
		{
		}
	}
}
