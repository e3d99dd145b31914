/*
 * Provides a modal dialog for choosing a view's standard scale, which the StandardScale property
 * returns as a single number. A value of 0 means paper scale, -1 means the current-view item, and
 * a positive value is a scale denominator taken from the combo box. The radio buttons turn the
 * combo box on or off, and its Enter and Leave handlers switch the "1/{0}" display format. Setting
 * DrawingMode to Model disables the whole group and forces paper scale.
 */
namespace ValleLia.Commands
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.ExceptionServices;
	using System.Security;
	using System.Windows.Forms;
	using Application = ValleLia.Application;
	using ValleLia.Drawing;
	using Rectangle = ValleLia.Math.Rectangle;
	using Point = ValleLia.Math.Point;

	/// <summary>
	/// ビュー・オブジェクトの基準尺を変更するクラスを定義します。
	/// </summary>
	public class StandardScaleDialog : System.Windows.Forms.Form
	{
		private Button buttonCancel;
		private Button buttonOK;
		private GroupBox groupBox6;
		private Label labelPaperScale;
		private Label label6;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxStandardScale;
		private Label labelManualScale;
		private RadioButton radioButtonManualScale;
		private RadioButton radioButtonPaperScale;
		/// <summary>
		/// このメンバは、デザイナの変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		// スケール（モード）
		private DrawingMode drawingMode;

		/// <summary>
		/// このクラスのインスタンスを作成します。
		/// </summary>
		public StandardScaleDialog()
		{
			try
			{
				// このメソッドはデザイナによって必要です。
				InitializeComponent();
				// フォントを設定
				Application.DpiHelper.SetupDefaultFont(this);
				// 標準尺度リストにビューが無い場合、「今から作図するビュー」項目を追加
				string ScaleDenominatorK = ("今から作図するビュー");
				// The current-view item is added first, ahead of the list values, so it is always
				// available even when the value list is missing.
				this.comboBoxStandardScale.Items.Add(ScaleDenominatorK);
				// 標準尺度リストにあるコンボ本体の標準尺度を入力
				string listName;
				listName = "ScaleDenominator";
				var valueList = Application.ValueLists[listName];
				if (valueList != null)
				{
					this.comboBoxStandardScale.Items.AddRange(valueList.GetValueArray());
				}
				// Clearing the text means no entry is selected until StandardScale is set.
				this.comboBoxStandardScale.Text = "";
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		/// <param name="disposing">マネージ リソースを解放する場合は true。</param>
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

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandardScaleDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.labelPaperScale = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxStandardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelManualScale = new System.Windows.Forms.Label();
			this.radioButtonManualScale = new System.Windows.Forms.RadioButton();
			this.radioButtonPaperScale = new System.Windows.Forms.RadioButton();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.labelPaperScale);
			this.groupBox6.Controls.Add(this.label6);
			this.groupBox6.Controls.Add(this.comboBoxStandardScale);
			this.groupBox6.Controls.Add(this.labelManualScale);
			this.groupBox6.Controls.Add(this.radioButtonManualScale);
			this.groupBox6.Controls.Add(this.radioButtonPaperScale);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// labelPaperScale
			// 
			resources.ApplyResources(this.labelPaperScale, "labelPaperScale");
			this.labelPaperScale.Name = "labelPaperScale";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// comboBoxStandardScale
			// 
			resources.ApplyResources(this.comboBoxStandardScale, "comboBoxStandardScale");
			this.comboBoxStandardScale.Name = "comboBoxStandardScale";
			this.comboBoxStandardScale.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.comboBoxStandardScale.Leave += new System.EventHandler(this.comboBoxStandardScale_Leave);
			this.comboBoxStandardScale.Enter += new System.EventHandler(this.comboBoxStandardScale_Enter);
			// 
			// labelManualScale
			// 
			resources.ApplyResources(this.labelManualScale, "labelManualScale");
			this.labelManualScale.Name = "labelManualScale";
			// 
			// radioButtonManualScale
			// 
			resources.ApplyResources(this.radioButtonManualScale, "radioButtonManualScale");
			this.radioButtonManualScale.Name = "radioButtonManualScale";
			this.radioButtonManualScale.TabStop = true;
			this.radioButtonManualScale.UseVisualStyleBackColor = true;
			this.radioButtonManualScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
			// 
			// radioButtonPaperScale
			// 
			resources.ApplyResources(this.radioButtonPaperScale, "radioButtonPaperScale");
			this.radioButtonPaperScale.Name = "radioButtonPaperScale";
			this.radioButtonPaperScale.TabStop = true;
			this.radioButtonPaperScale.UseVisualStyleBackColor = true;
			this.radioButtonPaperScale.CheckedChanged += new System.EventHandler(this.radioButtonScale_CheckedChanged);
			// 
			// StandardScaleDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StandardScaleDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		private void radioButtonScale_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio buttons share this handler, so the combo box is enabled only in manual
			// mode.
			this.comboBoxStandardScale.Enabled = radioButtonManualScale.Checked;
		}

		/// <summary>
		/// 標準尺度を取得または、設定します。
		/// </summary>
		public double StandardScale
		{
			get
			{
				// Paper mode always returns 0, whatever the combo box holds.
				if (radioButtonPaperScale.Checked)
				{
					return 0.0;
				}
				string currentViewText = ("今から作図するビュー");
				if (comboBoxStandardScale.Text == currentViewText)
				{
					return -1.0;
				}
				else
				{
					// Non-positive input is treated as paper scale; an entry of 50 returns 50.
					if (this.comboBoxStandardScale.ValueDouble <= 0.0)
					{
						return 0.0;
					}
					else
					{
						return this.comboBoxStandardScale.ValueDouble;
					}
				}
			}
			set
			{
				// The current-view text is placed in the combo box here too, so switching to
				// manual later starts from that item.
				if (value == 0.0)
				{
					radioButtonPaperScale.Checked = true;
					radioButtonManualScale.Checked = false;
					comboBoxStandardScale.Text = ("今から作図するビュー");
				}
				else if (value < 0.0)
				{
					radioButtonPaperScale.Checked = false;
					radioButtonManualScale.Checked = true;
					comboBoxStandardScale.Text = ("今から作図するビュー");
				}
				else
				{
					// Any positive value selects manual mode; for example, 100 puts 100 into the
					// combo box.
					radioButtonPaperScale.Checked = false;
					radioButtonManualScale.Checked = true;
					this.comboBoxStandardScale.ValueDouble = value;
				}
			}
		}

		/// <summary>
		/// 記号のサイズを表す文字列を取得または、設定します。
		/// </summary>
		public string SymbolSize
		{
			set
			{
				// The same size string goes into both labels, one for each mode.
				labelPaperScale.Text = string.Format("( どの縮尺でも{0}mmの大きさで表示 )", value);
				labelManualScale.Text = string.Format("で{0}mmの大きさで表示 )", value);
			}
		}

		/// <summary>
		/// モード（縮尺情報ははビューオブジェクトに格納）を取得または、設定します。
		/// </summary>
		public DrawingMode DrawingMode
		{
			get
			{
				return this.drawingMode;
			}
			set
			{
				if (value == DrawingMode.Model)
				{
					groupBox6.Enabled = false;
					// This goes through the StandardScale setter, so the paper radio button
					// becomes checked.
					StandardScale = 0.0;
				}
				else
				{
					groupBox6.Enabled = true;
				}
				this.drawingMode = value;
			}
		}

		private void comboBoxStandardScale_Enter(object sender, System.EventArgs e)
		{
			// When the box gains focus it switches to the ratio format; Leave resets the format
			// when the current-view item is chosen.
			comboBoxStandardScale.FormatString = "1/{0}";
		}

		private void comboBoxStandardScale_Leave(object sender, System.EventArgs e)
		{
			string currentViewText = ("今から作図するビュー");
			if (comboBoxStandardScale.Text == currentViewText)
			{
				comboBoxStandardScale.FormatString = "";
				return;
			}
			comboBoxStandardScale.FormatString = "1/{0}";
			// Non-positive input is replaced by 50, but the StandardScale = 0 call that follows
			// overwrites the text with the current-view item and checks the paper radio button.
			if (this.comboBoxStandardScale.ValueDouble <= 0.0)
			{
				this.comboBoxStandardScale.ValueDouble = 50.0;
				StandardScale = 0.0;
				return;
			}
		}
	}
}
