/*
 * A modal Windows Forms dialog gathers STL export settings: text or binary format, an origin
 * point, one drawing viewport from a list, and a triangle division level from 1 to 5. SetViewport
 * must run before SelectedViewport is read or set, because both index into the stored list in
 * combo box order. AcquireParameters loads the saved format and level into the controls, and
 * UpdateParameters writes them back under the same keys. The origin button ends ShowDialog with
 * Retry rather than OK or Cancel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Drawing;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using Point = ValleLia.Math.Point;
using RadioButton = System.Windows.Forms.RadioButton;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// STLエクスポートダイアログ 
	/// </summary>
	public class STLExportDialog : Form
	{
		private GroupBox groupBoxPosition;
		private TextBoxWithUnit textBoxOriginX;
		private Label label5;
		private Label label6;
		private TextBoxWithUnit textBoxOriginZ;
		private Label label7;
		private Button buttonOrigin;
		private TextBoxWithUnit textBoxOriginY;
		private GroupBox groupBoxSelectView;
		private Label label16;
		private ComboBox comboBoxViewName;
		private GroupBox groupBoxDivide;
		private Label label10;
		private Label label9;
		private Label label8;
		private Label label3;
		private Label label4;
		private Label label11;
		private Label label12;
		private Label label13;
		private TrackBar divideLevelTrackBar;
		private Label label14;
		private Label label15;
		private GroupBox groupBox1;
		private RadioButton radioButtonFormatText;
		private RadioButton radioButtonFormatBinary;
		private Button buttonCancel;
		private Button buttonOK;
		private IContainer components;
		/// <summary>
		/// Kept in step with the combo box items, so list index i matches item i.
		/// </summary>
		private List<Viewport> viewports;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public STLExportDialog()
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(STLExportDialog));
			groupBoxPosition = new GroupBox();
			textBoxOriginX = new TextBoxWithUnit();
			buttonOrigin = new Button();
			textBoxOriginY = new TextBoxWithUnit();
			label5 = new Label();
			label7 = new Label();
			textBoxOriginZ = new TextBoxWithUnit();
			label6 = new Label();
			groupBoxSelectView = new GroupBox();
			label16 = new Label();
			comboBoxViewName = new ComboBox();
			groupBoxDivide = new GroupBox();
			label10 = new Label();
			label8 = new Label();
			label4 = new Label();
			label11 = new Label();
			label12 = new Label();
			label13 = new Label();
			divideLevelTrackBar = new TrackBar();
			label14 = new Label();
			label15 = new Label();
			label3 = new Label();
			label9 = new Label();
			groupBox1 = new GroupBox();
			radioButtonFormatText = new RadioButton();
			radioButtonFormatBinary = new RadioButton();
			buttonCancel = new Button();
			buttonOK = new Button();
			groupBoxPosition.SuspendLayout();
			groupBoxSelectView.SuspendLayout();
			groupBoxDivide.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(divideLevelTrackBar)).BeginInit();
			groupBox1.SuspendLayout();
			SuspendLayout();
			resources.ApplyResources(groupBoxPosition, "groupBoxPosition");
			groupBoxPosition.Controls.Add(textBoxOriginX);
			groupBoxPosition.Controls.Add(buttonOrigin);
			groupBoxPosition.Controls.Add(textBoxOriginY);
			groupBoxPosition.Controls.Add(label5);
			groupBoxPosition.Controls.Add(label7);
			groupBoxPosition.Controls.Add(textBoxOriginZ);
			groupBoxPosition.Controls.Add(label6);
			groupBoxPosition.Name = "groupBoxPosition";
			groupBoxPosition.TabStop = false;
			// 
			// textBoxOriginX
			// 
			resources.ApplyResources(textBoxOriginX, "textBoxOriginX");
			this.textBoxOriginX.Name = "textBoxOriginX";
			this.textBoxOriginX.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// buttonOrigin
			// 
			resources.ApplyResources(buttonOrigin, "buttonOrigin");
			this.buttonOrigin.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.buttonOrigin.Name = "buttonOrigin";
			this.buttonOrigin.UseVisualStyleBackColor = true;
			// 
			// textBoxOriginY
			// 
			resources.ApplyResources(textBoxOriginY, "textBoxOriginY");
			this.textBoxOriginY.Name = "textBoxOriginY";
			this.textBoxOriginY.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// label5
			// 
			resources.ApplyResources(label5, "label5");
			this.label5.Name = "label5";
			// 
			// label7
			// 
			resources.ApplyResources(label7, "label7");
			this.label7.Name = "label7";
			// 
			// textBoxOriginZ
			// 
			resources.ApplyResources(textBoxOriginZ, "textBoxOriginZ");
			this.textBoxOriginZ.Name = "textBoxOriginZ";
			this.textBoxOriginZ.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// label6
			// 
			resources.ApplyResources(label6, "label6");
			this.label6.Name = "label6";
			// 
			// groupBoxSelectView
			// 
			resources.ApplyResources(groupBoxSelectView, "groupBoxSelectView");
			groupBoxSelectView.Controls.Add(label16);
			groupBoxSelectView.Controls.Add(comboBoxViewName);
			groupBoxSelectView.Name = "groupBoxSelectView";
			groupBoxSelectView.TabStop = false;
			// 
			// label16
			// 
			resources.ApplyResources(label16, "label16");
			this.label16.Name = "label16";
			// 
			// comboBoxViewName
			// 
			resources.ApplyResources(comboBoxViewName, "comboBoxViewName");
			this.comboBoxViewName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxViewName.FormattingEnabled = true;
			this.comboBoxViewName.Name = "comboBoxViewName";
			// 
			// groupBoxDivide
			// 
			resources.ApplyResources(groupBoxDivide, "groupBoxDivide");
			groupBoxDivide.Controls.Add(label10);
			groupBoxDivide.Controls.Add(label8);
			groupBoxDivide.Controls.Add(label4);
			groupBoxDivide.Controls.Add(label11);
			groupBoxDivide.Controls.Add(label12);
			groupBoxDivide.Controls.Add(label13);
			groupBoxDivide.Controls.Add(divideLevelTrackBar);
			groupBoxDivide.Controls.Add(label14);
			groupBoxDivide.Controls.Add(label15);
			groupBoxDivide.Controls.Add(label3);
			groupBoxDivide.Controls.Add(label9);
			groupBoxDivide.Name = "groupBoxDivide";
			groupBoxDivide.TabStop = false;
			// 
			// label10
			// 
			resources.ApplyResources(label10, "label10");
			this.label10.Name = "label10";
			// 
			// label8
			// 
			resources.ApplyResources(label8, "label8");
			this.label8.Name = "label8";
			// 
			// label4
			// 
			resources.ApplyResources(label4, "label4");
			this.label4.Name = "label4";
			// 
			// label11
			// 
			resources.ApplyResources(label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(label12, "label12");
			this.label12.Name = "label12";
			// 
			// label13
			// 
			resources.ApplyResources(label13, "label13");
			this.label13.Name = "label13";
			//
			//divideLevelTrackBar
			//
			resources.ApplyResources(divideLevelTrackBar, "divideLevelTrackBar");
			divideLevelTrackBar.LargeChange = 1;
			divideLevelTrackBar.Maximum = 5;
			divideLevelTrackBar.Minimum = 1;
			divideLevelTrackBar.Name = "divideLevelTrackBar";
			divideLevelTrackBar.Value = 3;
			// 
			// label14
			// 
			resources.ApplyResources(label14, "label14");
			this.label14.Name = "label14";
			// 
			// label15
			// 
			resources.ApplyResources(label15, "label15");
			this.label15.Name = "label15";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			this.label3.Name = "label3";
			// 
			// label9
			// 
			resources.ApplyResources(label9, "label9");
			this.label9.Name = "label9";
			// 
			// groupBox1
			// 
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Controls.Add(radioButtonFormatText);
			groupBox1.Controls.Add(radioButtonFormatBinary);
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// radioButtonFormatText
			// 
			resources.ApplyResources(radioButtonFormatText, "radioButtonFormatText");
			radioButtonFormatText.Checked = true;
			this.radioButtonFormatText.Name = "radioButtonFormatText";
			this.radioButtonFormatText.TabStop = true;
			this.radioButtonFormatText.UseVisualStyleBackColor = true;
			// 
			// radioButtonFormatBinary
			// 
			resources.ApplyResources(radioButtonFormatBinary, "radioButtonFormatBinary");
			radioButtonFormatBinary.Name = "radioButtonFormatBinary";
			radioButtonFormatBinary.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// STLExportDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = buttonCancel;
			Controls.Add(buttonCancel);
			Controls.Add(buttonOK);
			Controls.Add(groupBox1);
			Controls.Add(groupBoxDivide);
			Controls.Add(groupBoxSelectView);
			Controls.Add(groupBoxPosition);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			this.Name = "STLExportDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			groupBoxPosition.ResumeLayout(false);
			groupBoxPosition.PerformLayout();
			groupBoxSelectView.ResumeLayout(false);
			groupBoxSelectView.PerformLayout();
			groupBoxDivide.ResumeLayout(false);
			groupBoxDivide.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(divideLevelTrackBar)).EndInit();
			groupBox1.ResumeLayout(false);
			groupBox1.PerformLayout();
			ResumeLayout(false);
		}

		// テキスト形式（true:テキスト形式，false:バイナリ形式）
		public bool IsTextFormat
		{
			get
			{
				return radioButtonFormatText.Checked;
			}
			set
			{
				radioButtonFormatText.Checked = value;
				// Binary is set too because unchecking the text button alone would leave neither
				// button checked.
				radioButtonFormatBinary.Checked = !value;
			}
		}

		// 原点座標
		public Point Origin
		{
			get
			{
				Point origin = new Point();
				origin.X = textBoxOriginX.ValueDouble;
				origin.Y = textBoxOriginY.ValueDouble;
				origin.Z = textBoxOriginZ.ValueDouble;
				return origin;
			}
			set
			{
				value.BasePointRound();
				textBoxOriginX.ValueDouble = value.X;
				textBoxOriginY.ValueDouble = value.Y;
				textBoxOriginZ.ValueDouble = value.Z;
			}
		}

		// 選択された図面ビューポート
		public Viewport SelectedViewport
		{
			get
			{
				// SelectedIndex is -1 when the list was empty, which gives null.
				if (comboBoxViewName.SelectedIndex >= 0)
				{
					return viewports[comboBoxViewName.SelectedIndex];
				}
				return null;
			}
			set
			{
				// 指定のビューポートをコンボボックスで選択状態する

				for (int i = 0; i < viewports.Count; i++)
				{
					// Matching is by ID, not by reference. If no viewport matches, the current
					// selection stays as it is.
					if (viewports[i].ID == value.ID)
					{
						comboBoxViewName.SelectedIndex = i;
						break;
					}
				}
			}
		}

		// 三角分割レベル
		public int DivideLevel
		{
			get
			{
				return divideLevelTrackBar.Value;
			}
			set
			{
				// TrackBar throws for values outside Minimum..Maximum, so the level must be 1 to
				// 5.
				divideLevelTrackBar.Value = value;
			}
		}

		/// <summary>
		/// パラメータを取得する
		/// </summary>
		internal void AcquireParameters()
		{
			// パラメータからコントロールへ

			string parameterKey;

			// テキスト形式
			parameterKey = "Cmd.Drawing.STLExportDialog.IsTextFormat";
			// These defaults match the designer's initial state: text format and level 3.
			IsTextFormat = Parameters.GetBoolean(parameterKey, true);

			// 分割レベル
			parameterKey = "Cmd.Drawing.STLExportDialog.DivideLevel";
			DivideLevel = Parameters.GetInt32(parameterKey, 3);
		}

		/// <summary>
		/// パラメータを更新する
		/// </summary>
		internal void UpdateParameters()
		{
			// コントロールからパラメータへ
			string parameterKey;

			// テキスト形式
			parameterKey = "Cmd.Drawing.STLExportDialog.IsTextFormat";
			Parameters.set_Boolean(parameterKey, IsTextFormat);

			// 分割レベル
			parameterKey = "Cmd.Drawing.STLExportDialog.DivideLevel";
			Parameters.set_Int32(parameterKey, DivideLevel);
		}

		// 図面ビューポート情報をセットする
		internal void SetViewport(List<Viewport> list)
		{
			viewports = list;

			// 図面ビューポート情報をコンボボックスアイテムにセットする
			foreach (Viewport Viewport in list)
			{
				// The label shows the scale as a ratio, so Scale 0.5 gives "Name (1/2)".
				string Name = Viewport.Name + " (1/" + (1.0 / Viewport.Scale) + ")";

                comboBoxViewName.Items.Add(Name);
			}

			// コンボボックスの先頭要素を選択状態にする
			if (comboBoxViewName.Items.Count > 0)
			{
				// Selecting the first item means SelectedViewport is non-null whenever the list
				// was non-empty.
				comboBoxViewName.SelectedIndex = 0;
			}
		}
	}

	public class STLTriangle
	{
		public PointF p0, p1, p2;
		public PointF normal;
		public ushort dummy;
	};

}
