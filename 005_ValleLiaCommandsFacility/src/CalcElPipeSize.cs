/*
 * Two dialogs for sizing a pipe to a list of wiring materials. Each cable's weighted area is its
 * circular area from the outer size, rounded up to 0.1, times the larger of its two pipe
 * coefficients, rounded up again. The selection dialog sums these areas once and picks the first
 * size in the given list whose inner area keeps the fill ratio below the chosen ratio. The ratio
 * is stored separately for equal-size and mixed-size cables in application parameters. It is saved
 * when the mode changes and on OK. The detail button opens the list dialog with a per-cable
 * breakdown; in rack mode that dialog shows only name and outer size.
 */
using ValleLia.Entities.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility {
	// ケーブル断面積計算ダイアログ
	public class CalcElPipeSizeCableListDialog : Form, ValleLia.Forms.IMoveFocusByEnterKey {
		private Button buttonCancel;
		private Label label1;
		private Label labelSum;
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private DataGridViewTextBoxColumn Column5;
		private System.ComponentModel.Container components = null;

		private bool isMetal;
		private bool isRack;
		List<ValleLia.Tools.WiringMaterialInfo> materials;

		/// <summary>
		/// In rack mode the sum labels are hidden, and the grid moves up to the sum label's top and
		/// grows by the freed gap. For example, grid top 60 and label top 30 move the grid to 30
		/// and make it 30 taller. The three computed columns are also hidden, so each row fills
		/// only the first two columns.
		/// </summary>
		public CalcElPipeSizeCableListDialog(bool isMetal, List<ValleLia.Tools.WiringMaterialInfo> materials, bool isRack) {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.isMetal = isMetal;
			this.materials = materials;
			this.isRack = isRack;
			if (isRack) {
				Text = "ケーブル外径";
				label1.Visible = false;
				labelSum.Visible = false;

				int margin = dataGridView1.Top - labelSum.Top;
				dataGridView1.Top = labelSum.Top;
				dataGridView1.Height = dataGridView1.Height + margin;

				Column3.Visible = false;
				Column4.Visible = false;
				Column5.Visible = false;
			}
			SetList();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcElPipeSizeCableListDialog));
			this.buttonCancel = new Button();
			this.label1 = new Label();
			this.labelSum = new Label();
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.Column2 = new DataGridViewTextBoxColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.Column4 = new DataGridViewTextBoxColumn();
			this.Column5 = new DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// buttonCancel
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// labelSum
			resources.ApplyResources(this.labelSum, "labelSum");
			this.labelSum.Name = "labelSum";
			// dataGridView1
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			this.dataGridView1.BackgroundColor = SystemColors.Window;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.Column3,
				this.Column4,
				this.Column5});
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			// Column1
			this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column1.FillWeight = 20F;
			resources.ApplyResources(this.Column1, "Column1");
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			// Column2
			this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column2.FillWeight = 20F;
			resources.ApplyResources(this.Column2, "Column2");
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			// Column3
			this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column3.FillWeight = 20F;
			resources.ApplyResources(this.Column3, "Column3");
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			// Column4
			this.Column4.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column4.FillWeight = 20F;
			resources.ApplyResources(this.Column4, "Column4");
			this.Column4.Name = "Column4";
			this.Column4.ReadOnly = true;
			// Column5
			this.Column5.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			this.Column5.FillWeight = 20F;
			resources.ApplyResources(this.Column5, "Column5");
			this.Column5.Name = "Column5";
			this.Column5.ReadOnly = true;
			// CalcElPipeSizeCableListDialog
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.dataGridView1);
			this.Controls.Add(this.labelSum);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalcElPipeSizeCableListDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
		}

		private void SetList() {
			if (isRack) {
				foreach (ValleLia.Tools.WiringMaterialInfo materialInfo in materials) {
					object[] row = new object[] { materialInfo.MaterialName, materialInfo.OutSize };
					dataGridView1.Rows.Add(row);
				}
			}else {
				double sum = 0;
				foreach (ValleLia.Tools.WiringMaterialInfo materialInfo in materials) {
					// This must stay identical to GetCableSum so that the listed total matches the
					// selection dialog's cable area. For example, outer size 10 gives 25π = 78.54,
					// which rounds up to 78.6.
					double z = ValleLia.Math.Calc.RoundUp(System.Math.Pow(materialInfo.OutSize * 0.5, 2) * System.Math.PI, 1);
					double ratio2 = materialInfo.GetElPipeCoefficientByOutSize(isMetal);
					double ratio1 = materialInfo.GetElPipeCoefficientByArea(isMetal);
					double ratio = System.Math.Max(ratio2, ratio1);
					double y = ValleLia.Math.Calc.RoundUp(ratio * z, 1);
					object[] row = new object[] { materialInfo.MaterialName, materialInfo.OutSize, z, ratio, y };
					dataGridView1.Rows.Add(row);
					sum = y + sum;
				}
				// The total is shown with default formatting, unlike the selection dialog's
				// "#,##0.#" format.
				labelSum.Text = sum.ToString();
			}
			GC.KeepAlive(this);
		}

		public void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
		}
	}

	// 選定ダイアログ
	public class CalcElPipeSizeDialog : Form, ValleLia.Forms.IMoveFocusByEnterKey {
		private Button buttonOK;
		private Button buttonCancel;
		private Label label1;
		private RadioButton radioButtonSame;
		private RadioButton radioButtonDiff;
		private Label label2;
		private ValleLia.Forms.Controls.ValueBox valueBoxRatio;
		private Label label3;
		private Label label13;
		private ValleLia.Forms.Controls.ValueBox valueBoxSize;
		private GroupBox groupBox1;
		private ValleLia.Forms.Controls.FlatButton flatButtonDetail;
		private Label label10;
		private Label labelCableArea;
		private Label labelElPipeArea;
		private Label label7;
		private Label label6;
		private Label labelRatio;
		private Label label4;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private Label label5;
		private System.ComponentModel.Container components = null;

		private string layerName;
		private bool isMetal;
		private List<ValleLia.Tools.WiringMaterialInfo> materials;
		private List<string> allSize;
		/// <summary>
		/// Maps a size string from allSize to its inner diameter; sizes without an entry, or with
		/// an inner diameter near zero, are skipped during selection.
		/// </summary>
		private Dictionary<string, double> innnerSizeDic;
		/// <summary>
		/// Computed once in the constructor and read by both CalcPipeSize and CalcRatio; it never
		/// changes afterward.
		/// </summary>
		private double cableSum;

		public CalcElPipeSizeDialog(string layerName, bool isMetal, List<ValleLia.Tools.WiringMaterialInfo> materials, List<string> allSize, Dictionary<string, double> innnerSizeDic) {
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.layerName = layerName;
			this.isMetal = isMetal;
			this.materials = materials;
			this.allSize = allSize;
			this.innnerSizeDic = innnerSizeDic;
			lastIsEqualSize = true;

			valueBoxSize.Items.AddRange(allSize);

			// Equal mode holds when every outer size is near the first one; an empty or
			// single-item list stays equal.
			bool isEqualSize = true;
			bool n = false;
			double firstSize = 0;
			foreach (ValleLia.Tools.WiringMaterialInfo materialInfo in materials) {
				if (!n) {
					n = true;
					firstSize = materialInfo.OutSize;
				} else {
					if (!ValleLia.Math.Calc.IsNearValue(materialInfo.OutSize, firstSize)) {
						isEqualSize = false;
						break;
					}
				}
			}
			// Set before EqualSize so that radioButtonSame_CheckedChanged sees no mode change and
			// does not save or reload the ratio during construction.
			lastIsEqualSize = isEqualSize;
			
			EqualSize = isEqualSize;
			Load();

			double cd = GetCableSum();
			// cableSum must be set before CalcPipeSize and CalcRatio, which both read the field.
			cableSum = cd;
			labelCableArea.Text = string.Format("{0:#,##0.#} mm²", cd);

			// Selects the size first, then shows the area and ratio for whatever size ended up in
			// the box.
			CalcPipeSize();
			CalcRatio();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcElPipeSizeDialog));
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.label1 = new Label();
			this.radioButtonSame = new RadioButton();
			this.radioButtonDiff = new RadioButton();
			this.label2 = new Label();
			this.valueBoxRatio = new ValleLia.Forms.Controls.ValueBox();
			this.label3 = new Label();
			this.label13 = new Label();
			this.valueBoxSize = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1 = new GroupBox();
			this.flatButtonDetail = new ValleLia.Forms.Controls.FlatButton();
			this.label10 = new Label();
			this.labelCableArea = new Label();
			this.labelElPipeArea = new Label();
			this.label7 = new Label();
			this.label6 = new Label();
			this.labelRatio = new Label();
			this.label4 = new Label();
			this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
			this.label5 = new Label();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// buttonOK
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// label1
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// radioButtonSame
			resources.ApplyResources(this.radioButtonSame, "radioButtonSame");
			this.radioButtonSame.Name = "radioButtonSame";
			this.radioButtonSame.TabStop = true;
			this.radioButtonSame.UseVisualStyleBackColor = true;
			this.radioButtonSame.CheckedChanged += new EventHandler(this.radioButtonSame_CheckedChanged);
			// radioButtonDiff
			resources.ApplyResources(this.radioButtonDiff, "radioButtonDiff");
			this.radioButtonDiff.Name = "radioButtonDiff";
			this.radioButtonDiff.TabStop = true;
			this.radioButtonDiff.UseVisualStyleBackColor = true;
			// label2
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// valueBoxRatio
			resources.ApplyResources(this.valueBoxRatio, "valueBoxRatio");
			this.valueBoxRatio.Items.Add(resources.GetString("valueBoxRatio.Items"));
			this.valueBoxRatio.Items.Add(resources.GetString("valueBoxRatio.Items1"));
			this.valueBoxRatio.Name = "valueBoxRatio";
			this.valueBoxRatio.SelectedIndex = 1;
			this.valueBoxRatio.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.valueBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.valueBoxRatio.ValueChanged += new EventHandler(this.valueBoxRatio_ValueChanged);
			// label3
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// label13
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// valueBoxSize
			resources.ApplyResources(this.valueBoxSize, "valueBoxSize");
			this.valueBoxSize.Name = "valueBoxSize";
			this.valueBoxSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.valueBoxSize.ValueChanged += new EventHandler(this.valueBoxSize_ValueChanged);
			// groupBox1
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.flatButtonDetail);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.labelCableArea);
			this.groupBox1.Controls.Add(this.labelElPipeArea);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.labelRatio);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// flatButtonDetail
			resources.ApplyResources(this.flatButtonDetail, "flatButtonDetail");
			this.flatButtonDetail.FlatStyle = false;
			this.flatButtonDetail.Name = "flatButtonDetail";
			this.flatButtonDetail.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonDetail.ButtonClick += new EventHandler(this.flatButtonDetail_ButtonClick);
			// label10
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// labelCableArea
			resources.ApplyResources(this.labelCableArea, "labelCableArea");
			this.labelCableArea.Name = "labelCableArea";
			// labelElPipeArea
			resources.ApplyResources(this.labelElPipeArea, "labelElPipeArea");
			this.labelElPipeArea.Name = "labelElPipeArea";
			// label7
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// label6
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// labelRatio
			resources.ApplyResources(this.labelRatio, "labelRatio");
			this.labelRatio.Name = "labelRatio";
			// label4
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// helpIcon1
			resources.ApplyResources(this.helpIcon1, "helpIcon1");
			this.helpIcon1.Name = "helpIcon1";
			this.helpIcon1.PageName = "CalcElPipeSizeDialog";
			// label5
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// CalcElPipeSizeDialog
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label5);
			this.Controls.Add(this.helpIcon1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.valueBoxSize);
			this.Controls.Add(this.label13);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.valueBoxRatio);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.radioButtonDiff);
			this.Controls.Add(this.radioButtonSame);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CalcElPipeSizeDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#region プロパティ

		public bool EqualSize {
			get {
				bool ret = radioButtonSame.Checked;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				radioButtonSame.Checked = value;
				radioButtonDiff.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		// 充填率
		public double Ratio {
			get {
				// The box holds a percentage and the property a fraction: 48 in the box reads as
				// 0.48.
				double ret = valueBoxRatio.ValueDouble * 0.01;
				GC.KeepAlive(this);
				return ret;
			}
			set {
				valueBoxRatio.ValueDouble = value * 100;
				GC.KeepAlive(this);
			}
		}

		// 電管サイズmm
		public double PipeSize {
			get {
				double ret = valueBoxSize.ValueDouble;
				GC.KeepAlive(this);
				return ret;
			}
		}

		#endregion

		#region 設定

		// 設定取り込み
		private void Load() {
			// Each mode keeps its own stored ratio, with a default of 0.48 for equal sizes and
			// 0.32 for mixed sizes.
			if (EqualSize) {
				const string ratioKey = "CalcElPipeSizeDialog.E.Ratio";
				Ratio = ValleLia.Application.Parameters.GetDouble(ratioKey, 0.48);
			} else {
				const string ratioKey = "CalcElPipeSizeDialog.D.Ratio";
				Ratio = ValleLia.Application.Parameters.GetDouble(ratioKey, 0.32);
			}
			GC.KeepAlive(this);
		}

		// 設定保存
		private void Save(bool isEqualSize) {
			// The mode is passed in because on a radio switch the buttons already show the new
			// mode while Ratio still holds the old mode's value.
			if (isEqualSize) {
				const string ratioKey = "CalcElPipeSizeDialog.E.Ratio";
				ValleLia.Application.Parameters.set_Double(ratioKey, Ratio);
			} else {
				const string ratioKey = "CalcElPipeSizeDialog.D.Ratio";
				ValleLia.Application.Parameters.set_Double(ratioKey, Ratio);
			}
			GC.KeepAlive(this);
		}

		#endregion

		// 断面積和(mm2)
		private double GetCableSum() {
			double sum = 0;
			foreach (ValleLia.Tools.WiringMaterialInfo materialInfo in materials) {
				double z = ValleLia.Math.Calc.RoundUp(System.Math.Pow(materialInfo.OutSize * 0.5, 2) * System.Math.PI, 1);
				double ratio2 = materialInfo.GetElPipeCoefficientByOutSize(isMetal);
				double ratio1 = materialInfo.GetElPipeCoefficientByArea(isMetal);
				double ratio = System.Math.Max(ratio2, ratio1);
				double y = ValleLia.Math.Calc.RoundUp(ratio * z, 1);
				sum = y + sum;
			}
			GC.KeepAlive(this);
			return sum;
		}

		// 電管サイズ計算
		private void CalcPipeSize() {
			string value = "";
			double ratio = Ratio;
			// The first qualifying size in list order wins, and the test is strict. For example,
			// with cableSum 300 and a ratio of 0.48: inner 28 gives area 615.8 and ratio 0.4872,
			// which fails; inner 36 gives 1017.9 and 0.2947, which is chosen.
			foreach (string size in allSize) {
				if (innnerSizeDic.ContainsKey(size)) {
					double z1 = innnerSizeDic[size];
					if (!ValleLia.Math.Calc.IsNearZero(z1)) {
						double area = ValleLia.Math.Calc.RoundUp(System.Math.Pow(z1 * 0.5, 2) * System.Math.PI, 1);
						if (ValleLia.Math.Calc.RoundUp(cableSum / area, 4) < ratio) {
							value = size;
							break;
						}
					}
				}
			}
			if (!string.IsNullOrEmpty(value)) {
				valueBoxSize.Value = value;
			} else {
				// When no size fits, the last size is used; an empty list leaves the box
				// unchanged.
				if (0 < allSize.Count) {
					int n = allSize.Count-1;
					valueBoxSize.Value = allSize[n];
				}
			}
			GC.KeepAlive(this);
		}

		// 充填率計算
		private void CalcRatio() {
			double cableSum = this.cableSum;
			string pitSize = valueBoxSize.Value;
			if (innnerSizeDic.ContainsKey(pitSize)) {
				double z1 = innnerSizeDic[pitSize];
				double area = ValleLia.Math.Calc.RoundUp(System.Math.Pow(z1 * 0.5, 2) * System.Math.PI, 1);
				double ratio = ValleLia.Math.Calc.RoundUp(cableSum / area, 4);
				labelElPipeArea.Text = string.Format("{0:#,##0.#} mm²", area);
				// Shows the ratio rounded up to four decimals, as a percentage without formatting
				// (0.2947 shows as 29.47).
				labelRatio.Text = string.Format("{0} ％", ratio * 100);
			} else {
				labelElPipeArea.Text = "0 mm²";
				labelRatio.Text = "0 ％";
			}
			GC.KeepAlive(this);
		}

		public void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list) {
		}

		#region コンポーネントイベント処理

		private void flatButtonDetail_ButtonClick(object sender, EventArgs e) {
			// Always opens the breakdown in non-rack mode with the same materials and metal flag.
			ValleLia.Application.ModalDialog.Show(new CalcElPipeSizeCableListDialog(isMetal, materials, false), "CalcElPipeSizeCableListDialog.Size");
			GC.KeepAlive(this);
		}

		/// <summary>
		/// A new ratio can change which size qualifies.
		/// </summary>
		private void valueBoxRatio_ValueChanged(object sender, EventArgs e) {
			CalcPipeSize();
		}

		bool lastIsEqualSize;
		/// <summary>
		/// Only radioButtonSame is wired, which is enough because checking either button toggles
		/// this one. The old mode's ratio is saved under its own key before the new mode's ratio is
		/// loaded. lastIsEqualSize tracks the mode whose ratio is currently in the box.
		/// </summary>
		private void radioButtonSame_CheckedChanged(object sender, EventArgs e) {
			bool isEqualSize = lastIsEqualSize;
			if (EqualSize != isEqualSize) {
				Save(isEqualSize);
				lastIsEqualSize = EqualSize;
				Load();
			}
		}

		private void valueBoxSize_ValueChanged(object sender, EventArgs e) {
			CalcRatio();
		}

		private void buttonOK_Click(object sender, EventArgs e) {
			// Stores the ratio under the mode shown when OK is pressed.
			Save(EqualSize);
		}

		#endregion
	}
}
