/*
 * Lets the user choose between a normal symbol size, described by a scale, and a size typed in,
 * either as one size or as separate vertical and horizontal sizes. The caller sets ViewScale and
 * the DisplaySize values, which only feed the label that describes the normal size. The caller
 * also sets the BaseSize values, which the reset button copies into the text boxes. SquareSizeMode
 * switches between one box and two and refreshes the label, while UserSizeMode and the input radio
 * button enable the boxes and the reset button together. ToModelSizeMode disables the normal
 * choice, which forces typed input and hides the label.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Parts {
	public class SpotPartsDesignSymbolPanel : System.Windows.Forms.UserControl, ICommandChildPanel {
		#region インスタンスフィールド
		/// <summary>
		/// デザイナー サポートに必要です
		/// </summary>
		private System.ComponentModel.IContainer components;

		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize;
		private System.Windows.Forms.RadioButton radioButtonNormal;
		private System.Windows.Forms.RadioButton radioButtonInput;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxSize2;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private System.Windows.Forms.Button buttonReset;

		/// <summary>
		/// 縮尺値
		/// </summary>
		private double viewScale;

		/// <summary>
		/// 図例サイズ
		/// </summary>
		private double displaySize;
		/// <summary>
		/// 図例サイズ
		/// </summary>
		private double displaySizeV;

		/// <summary>
		/// Horizontal counterpart of displaySizeV, shown in the label only in square size mode.
		/// </summary>
		private double displaySizeH;

		/// <summary>
		/// true=正方形図例モード図例(縦横サイズ)
		/// </summary>
		private bool squareSizeMode;

		/// <summary>
		/// Sizes the reset button copies into the text boxes: baseSize in single-size mode,
		/// baseSizeV and baseSizeH in square mode. A value never set stays 0.
		/// </summary>
		private double baseSize;
		private double baseSizeV;
		private double baseSizeH;

		/// <summary>
		/// The designed HeadlineWidth of textBoxSize. Square mode restores it after single-size
		/// mode has set the width to zero.
		/// </summary>
		private int textBoxSizeDefaultHeadlineWidth;
		#endregion

		public SpotPartsDesignSymbolPanel() {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			Text = "图例尺寸";
			// Defaults until the caller sets them: a scale of 50 and 2.6 for every display size.
			// The label keeps its resource text until a setter or SquareSizeMode calls
			// UpdateNormalSize.
			viewScale = 50;
			displaySize = 2.6;
			displaySizeV = 2.6;
			displaySizeH = 2.6;
			// Must be read before UpdatePanel, because square mode is off by default and
			// UpdatePanel then sets the headline width to 0.
			textBoxSizeDefaultHeadlineWidth = textBoxSize.HeadlineWidth;
			UpdatePanel();
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					if (components != null) {
						components.Dispose();
					}
				} finally {
					base.Dispose(disposing);
				}
			} else {
				base.Dispose (disposing);
			}
		}

		#region InitializeComponent
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsDesignSymbolPanel));
			this.textBoxSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.radioButtonNormal = new System.Windows.Forms.RadioButton();
			this.radioButtonInput = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxSize2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.buttonReset = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// textBoxSize
			// 
			resources.ApplyResources(this.textBoxSize, "textBoxSize");
			this.textBoxSize.Name = "textBoxSize";
			this.textBoxSize.ValueType = ValleLia.Forms.Controls.ValueType.Direct;
			// 
			// radioButtonNormal
			// 
			resources.ApplyResources(this.radioButtonNormal, "radioButtonNormal");
			this.radioButtonNormal.Name = "radioButtonNormal";
			this.radioButtonNormal.TabStop = true;
			this.radioButtonNormal.UseVisualStyleBackColor = true;
			// 
			// radioButtonInput
			// 
			resources.ApplyResources(this.radioButtonInput, "radioButtonInput");
			this.radioButtonInput.Name = "radioButtonInput";
			this.radioButtonInput.TabStop = true;
			this.radioButtonInput.UseVisualStyleBackColor = true;
			this.radioButtonInput.CheckedChanged += new System.EventHandler(this.radioButtonInput_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// textBoxSize2
			// 
			resources.ApplyResources(this.textBoxSize2, "textBoxSize2");
			this.textBoxSize2.Name = "textBoxSize2";
			this.textBoxSize2.ValueType = ValleLia.Forms.Controls.ValueType.Direct;
			// 
			// helpIcon1
			// 
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "SpotPartsDesignSymbolPanel";
			// 
			// buttonReset
			// 
			resources.ApplyResources(this.buttonReset, "buttonReset");
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// SpotPartsDesignSymbolPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.textBoxSize2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.radioButtonInput);
			this.Controls.Add(this.radioButtonNormal);
			this.Controls.Add(this.textBoxSize);
			this.Name = "SpotPartsDesignSymbolPanel";
			this.ResumeLayout(false);
		}
		#endregion

		#region プロパティなど
		/// <summary>
		/// 図例サイズ (入力)
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double SymbolSize {
			get { return textBoxSize.ValueDouble; }
			set { textBoxSize.ValueDouble = value; }
		}

		/// <summary>
		/// 図例の縦サイズ (入力)
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double SymbolSizeV {
			// Uses the same box as SymbolSize. In square mode UpdatePanel labels that box as the
			// vertical size.
			get { return textBoxSize.ValueDouble; }
			set { textBoxSize.ValueDouble = value; }
		}

		/// <summary>
		/// 図例の横サイズ (入力)
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double SymbolSizeH {
			get { return textBoxSize2.ValueDouble; }
			set { textBoxSize2.ValueDouble = value; }
		}

		/// <summary>
		/// 正規の大きさである場合の縮尺値
		/// </summary>
		/// <value>正規の大きさにするのに必要な図面の縮尺</value>
		public double ViewScale {
			get { return viewScale; }
			set {
				// Refreshes the label only when the scale actually changes.
				if (this.viewScale != value) {
					this.viewScale = value;
					UpdateNormalSize();
				}
			}
		}

		/// <summary>
		/// 図例のサイズ (表示)
		/// </summary>
		/// <value>適用済み縮尺値で表したときの図例の大きさ(デバイス座標系)</value>
		public double DisplaySize {
			get { return displaySize; }
			set {
				if (this.displaySize != value) {
					// A negative value is stored as its magnitude, so setting -3 stores 3 and the
					// label shows 3.
					this.displaySize = System.Math.Abs(value);
					UpdateNormalSize();
				}
			}
		}

		/// <summary>
		/// 図例の縦サイズ (表示)
		/// </summary>
		/// <value>適用済み縮尺値で表したときの図例の大きさ(デバイス座標系)</value>
		public double DisplaySizeV {
			get { return displaySizeV; }
			set {
				if (this.displaySizeV != value) {
					this.displaySizeV = System.Math.Abs(value);
					UpdateNormalSize();
				}
			}
		}

		/// <summary>
		/// 図例の横サイズ (表示)
		/// </summary>
		/// <value>適用済み縮尺値で表したときの図例の大きさ(デバイス座標系)</value>
		public double DisplaySizeH {
			get { return displaySizeH; }
			set {
				if (this.displaySizeH != value) {
					this.displaySizeH = System.Math.Abs(value);
					UpdateNormalSize();
				}
			}
		}

		/// <summary>
		/// 入力モードならtrue
		/// </summary>
		public bool UserSizeMode {
			get { return radioButtonInput.Checked; }
			set {
				// Sets the enabled state directly, as radioButtonInput_CheckedChanged does, so it
				// also holds when Checked does not change and no event fires.
				radioButtonInput.Checked = value;
				radioButtonNormal.Checked = !value;
				this.textBoxSize.Enabled = radioButtonInput.Checked;
				this.textBoxSize2.Enabled = radioButtonInput.Checked;
				this.buttonReset.Enabled = radioButtonInput.Checked;
			}
		}

		/// <summary>
		/// 正方形サイズならtrue
		/// </summary>
		public bool SquareSizeMode {
			get { return squareSizeMode; }
			set {
				// Both refreshes are needed, because the box layout and the label text each depend
				// on the mode.
				squareSizeMode = value;
				UpdatePanel();
				UpdateNormalSize();
			}
		}

		/// <summary>
		/// 基本サイズを設定 (1点サイズ。2点サイズ費の正方形図例用)
		/// 設定すると正規の大きさボタンが使用可能に
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double BaseSize {
			get { return baseSize; }
			// Stored as a magnitude. It is not shown in the label, only copied by the reset
			// button.
			set { baseSize = System.Math.Abs(value); }
		}

		/// <summary>
		/// 隅角部の縦図例サイズ基本値
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double BaseSizeV {
			get { return baseSizeV; }
			set { baseSizeV = System.Math.Abs(value); }
		}

		/// <summary>
		/// 隅角部の横図例サイズ基本値
		/// </summary>
		/// <value>設定値(デバイス座標系)</value>
		public double BaseSizeH {
			get { return baseSizeH; }
			set { baseSizeH = System.Math.Abs(value); }
		}
		#endregion

		#region インスタンスメソッド
		///<summary>
		/// Parameters/Regeditからに各設定値を読み出します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void AcquireParameters() {
		}

		///<summary>
		/// ParametersやRegeditへ各設定値を保存します。
		/// <see cref="ICommandChildPanel">ICommandChildPanel</see>インターフェースの実装です。
		///</summary>
		public virtual void UpdateParameters() {
		}

		public void ToModelSizeMode() {
			this.radioButtonNormal.Enabled = false;
			// When Checked changes, radioButtonInput_CheckedChanged runs and enables the boxes and
			// the reset button.
			this.radioButtonInput.Checked = true;
			this.label1.Visible = false;
		}

		#endregion インスタンスメソッド

		#region privateメソッド
		private void UpdateNormalSize() {
			// Once the normal choice is disabled, as after ToModelSizeMode, every refresh blanks
			// the label.
			if (radioButtonNormal.Enabled) {
				if (squareSizeMode) {
					// With viewScale 50 the text begins "(1/50". Each size goes through Calc.Round
					// with 2 as its second argument.
					label1.Text = string.Format(
						"(1/{0}比例 纵{1}mm 横{2}mm)", this.viewScale, Calc.Round(this.displaySizeV, 2), Calc.Round(this.displaySizeH, 2));
				} else {
					label1.Text = string.Format("(1/{0}比例 {1}mm)", this.viewScale, Calc.Round(this.displaySize, 2));
				}
			} else {
				label1.Text = "";
			}
		}

		private void UpdatePanel() {
			// Square mode shows the headline on textBoxSize, marking it as the vertical size, and
			// shows textBoxSize2 for the horizontal size. Single-size mode removes the headline
			// and hides textBoxSize2.
			if (squareSizeMode) {
				textBoxSize.LabelText = "纵";
				textBoxSize.HeadlineWidth = textBoxSizeDefaultHeadlineWidth;
			} else {
				textBoxSize.LabelText = "";
				textBoxSize.HeadlineWidth = 0;
			}
			textBoxSize2.Visible = squareSizeMode;
		}
		#endregion privateメソッド

		private void settingsButton_ButtonClick(object sender, System.EventArgs e) {
			ValleLia.Application.ShowOptionSettingsDialog("图纸默认值", "单线图例");
		}

		private void radioButtonInput_CheckedChanged(object sender, System.EventArgs e) {
			// Keeps the boxes and the reset button usable only while typed input is chosen.
			this.textBoxSize.Enabled = radioButtonInput.Checked;
			this.textBoxSize2.Enabled = radioButtonInput.Checked;
			this.buttonReset.Enabled = radioButtonInput.Checked;
		}

		private void buttonReset_Click(object sender, System.EventArgs e) {
			// Square mode refills both boxes from baseSizeV and baseSizeH. Otherwise only
			// textBoxSize gets baseSize.
			if (squareSizeMode) {
				this.SymbolSizeV = this.baseSizeV;
				this.SymbolSizeH = this.baseSizeH;
			} else {
				this.SymbolSize = this.baseSize;
			}			
		}

	}
}
