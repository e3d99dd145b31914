/*
 * Shows a borderless tool window where the user edits the wiring options: bend radius, distance,
 * angle, whether angle placement is used, the article mark, line or curve mode, and the circuit
 * number info. The constructor fills the preset choices, gives the circuit number button its type
 * settings and subscript lists, and disables inputs according to the wiring shape. Properties read
 * and write the controls directly. Each handled control change raises ParamChanged, so the owner
 * can read the new values. The form registers with FormManager when shown and unregisters when
 * closed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線ダイアログクラス
	/// </summary>
	public class WiringCreateDetailDialog : Form
	{
		#region コンストラクター

		/// <summary>
		/// The wiring shape is used only to choose which inputs start disabled. The command is kept
		/// for opening the board management dialog later.
		/// </summary>
		public WiringCreateDetailDialog(WiringCreatePanel.WiringShapes wiringShape, ElectricCommand command)
		{
			/// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			this.command = command;

			/// 角度のコンボボックスへの入力値を追加
			angleComboBox.Items.Add("30");
			angleComboBox.Items.Add("45");
			angleComboBox.Items.Add("60");
			angleComboBox.Items.Add("75");
			angleComboBox.Items.Add("90");

			/// 寸法のコンボボックスへの入力値を追加
			distanceComboBox.Items.Add("5");
			distanceComboBox.Items.Add("10");
			distanceComboBox.Items.Add("15");

			/// 半径のコンボボックスへの入力値を追加
			radiusComboBox.Items.Add("0");
			radiusComboBox.Items.Add("1");
			radiusComboBox.Items.Add("2");
			radiusComboBox.Items.Add("3");
			radiusComboBox.Items.Add("4");
			radiusComboBox.Items.Add("5");

			// Loads the circuit type setting from the command's document settings under this
			// prefix, without the extended decoration list that the load button handler passes.
			const string prefix = "ElectricCircuitTypeSetting.";
			ElectricCircuitTypeSetting setting = new ();
			setting.Load(command.DocumentSettings, prefix);
			this.circuitNumberInfoButton.CircuitTypeSetting = setting;

			string destName = "CircuitNumberSubScript";
			// If the value list is missing, the three subscript lists are left unset on the
			// button.
			ValueList? subList = Application.ValueLists[destName];
			if (null != subList)
			{
				List<string> list = new();
				foreach (ValueListItem item in subList)
				{
					list.Add(item.Name);
				}
				// The same list instance is shared by all three subscript levels, so they offer
				// identical choices.
				circuitNumberInfoButton.CircuitNumberSubScriptList = list;
				circuitNumberInfoButton.CircuitNumberSubScript2List = list;
				circuitNumberInfoButton.CircuitNumberSubScript3List = list;
			}

			// Free (straight lines) disables angle and distance. The Half and Crank shapes, straight or curve,
			// disable only distance. Any other shape leaves every input enabled.
			if (WiringCreatePanel.WiringShapes.Free == wiringShape)
			{
				this.angleCheckBox.Enabled = false;
				this.angleComboBox.Enabled = false;
				this.distanceComboBox.Enabled = false;
			}
			else if (WiringCreatePanel.WiringShapes.Half == wiringShape ||
			         WiringCreatePanel.WiringShapes.Crank == wiringShape ||
			         WiringCreatePanel.WiringShapes.CurveHalf == wiringShape ||
			         WiringCreatePanel.WiringShapes.CurveCrank == wiringShape)
			{
				this.distanceComboBox.Enabled = false;
			}

			// GC.KeepAlive(this) keeps the form reachable up to this point. Most members end with
			// the same call.
			GC.KeepAlive(this);
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 曲げの半径
		/// </summary>
		public double BendRadius
		{
			get
			{
				// Reads the numeric value parsed by the combo box. The other numeric properties
				// work the same way on their own boxes.
				double result = radiusComboBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				radiusComboBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 寸法
		/// </summary>
		public double Distance
		{
			get
			{
				double result = distanceComboBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				distanceComboBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 角度
		/// </summary>
		public double Angle
		{
			get
			{
				double result = angleComboBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				angleComboBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 回路番号情報
		/// </summary>
		public ElectricCircuitNumberInfoEx CircuitNumberInfo
		{
			get
			{
				ElectricCircuitNumberInfoEx result = this.circuitNumberInfoButton.CircuitNumberInfo;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.circuitNumberInfoButton.CircuitNumberInfo = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 回路名称履歴リストの設定
		/// <remarks>回路名称履歴リストは、選択ボタンを押した時に表示されるダイアログに渡されます。</remarks>
		/// </summary>
		public List<string> CircuitNumberNameHistories
		{
			set
			{
				this.circuitNumberInfoButton.CircuitNumberNameList = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 所属盤名称リストの設定
		/// </summary>
		public List<string> BoardNameList
		{
			set
			{
				this.circuitNumberInfoButton.ParentBoardNameList = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 角度・寸法による配置を使用するかどうか
		/// </summary>
		public bool IsAngle
		{
			get
			{
				bool result = this.angleCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.angleCheckBox.Checked = value;
				// The angle box follows the checkbox only while the checkbox itself is enabled.
				// For a Free shape the checkbox is disabled, so setting IsAngle true still leaves
				// the angle box disabled.
				if (this.angleCheckBox.Enabled)
				{
					this.angleComboBox.Enabled = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 記号ありかどうか
		/// </summary>
		public bool SetArticleMarkChecked
		{
			get
			{
				bool result = this.articleMarkCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.articleMarkCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 通常曲線
		/// </summary>
		public bool CurveMode
		{
			get
			{
				bool result = this.radioButtonCurve.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Both buttons are set explicitly so they stay exclusive whichever way the value
				// goes. Each change raises CheckedChanged and so ParamChanged.
				this.radioButtonLine.Checked = !value;
				this.radioButtonCurve.Checked = value;
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region イベント

		/// <summary>
		/// ダイアログの状態が変更された
		/// </summary>
		public event EventHandler ParamChanged;

		#endregion

		#region メソッド

		/// <summary>
		/// キー処理
		/// </summary>
		/// <remarks>ダイアログが表示された際に基底クラスの呼び出しを行い、ビルトインのキー処理（Return => OK, Esc => Cancel)を実行することで状態が不整合になります。<br/>
		/// 従って基底クラスを呼び出す前にEnter、Escの処理を行います。</remarks>
		/// <param name="keyData">打鍵されたキー</param>
		/// <returns>処理されたかどうか</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return and Escape take the same path. Neither sets DialogResult, so the owner gets
			// the values through the properties rather than from the result.
			if (keyData == Keys.Return)
			{
				Close();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// ダイアログが表示された後に実行されます。
		/// </summary>
		/// <param name="e">イベントの発生時に渡されるデータを格納しているクラス。</param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Paired with the Remove in OnClosed, so the form is registered only while it is on
			// screen.
			Application.FormManager.AddDropDown(this);
		}

		/// <summary>
		/// ダイアログが閉じられた後に実行されます。
		/// </summary>
		/// <param name="e">イベントの発生時に渡されるデータを格納しているクラス。</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		/// <summary>
		/// 角度チェックボックス値が変更された場合に設定ダイアログ内のIsAngle値を更新します。
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void AngleCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Reassigns the current state for the setter's side effect of syncing the angle box's
			// enabled state. Setting Checked to its current value raises no new event, so this
			// does not recurse.
			IsAngle = angleCheckBox.Checked;
			ParamChanged?.Invoke(this, null);
		}

		/// <summary>
		/// 寸法変更中に値をダイアログに反映します。
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void DistanceComboBox_TextChanged(object sender, EventArgs e)
		{
			// A negative typed value, for example -2, is reset to 0 before listeners are notified.
			if (0 > Distance)
			{
				Distance = 0;
			}
			ParamChanged?.Invoke(this, null);
		}

		/// <summary>
		/// 曲げ半径変更中に値をダイアログに反映します。
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void RadiusComboBox_TextChanged(object sender, EventArgs e)
		{
			// Clamps the bend radius the same way as the distance, so -1 becomes 0.
			if (0 > BendRadius)
			{
				BendRadius = 0;
			}
			ParamChanged?.Invoke(this, null);
		}

		private void ArticleMarkCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			ParamChanged?.Invoke(this, null);
		}

		private void CircuitNumberInfoButton_LoadDropDownButtonClicked(object sender, EventArgs e)
		{
			const string prefix = "ElectricCircuitTypeSetting.";
			// Unlike the constructor, this setting is built with the extended decoration value
			// list before being loaded from the same prefix.
			ElectricCircuitTypeSetting setting = new (Application.ValueLists["ExtendedDecoration"]);
			setting.Load(command.DocumentSettings, prefix);
			// Stays null when the command has no board management entity, and the dialog then
			// receives null board info.
			ElectricBoardManagementInfo? boardManagementInfo = null;
			ValleLia.Entities.Facility.ElectricBoardManagementInfo? entity = this.command.GetElectricBoardManagementInfoEntity();
			if (null != entity)
			{
				boardManagementInfo = entity.GetElectricBoardManagementInfo();
			}
			BoardManagementDialog dialog = new(this.command, true, setting);
			// Parameters are acquired before the dialog's properties are set, and UpdateParameters
			// runs afterwards whether or not the user accepted.
			dialog.AcquireParameters();
			dialog.BoardTypeSetting = command.ElectricBoardTypeSetting;
			dialog.BoardManagementInfo = boardManagementInfo;
			dialog.SecondaryTablePanel.CircuitNumberInfo = circuitNumberInfoButton.CircuitNumberInfo;
			// Only an OK result copies the selected circuit number info back into the button. On
			// any other result the previous info is kept.
			if (System.Windows.Forms.DialogResult.OK == Application.ModalDialog.Show(dialog, "Cmd.Electric.BoardManagementDialog", true))
			{
				circuitNumberInfoButton.CircuitNumberInfo = dialog.SecondaryTablePanel.SelectedCircuitNumberInfo;
			}
			dialog.UpdateParameters();
			GC.KeepAlive(this);
		}

		private void CircuitNumberInfoButton_CircuitNumberInfoChanged(object sender, EventArgs e)
		{
			ParamChanged?.Invoke(this, null);
		}
		#endregion

		#region フィールド・インスタンス変数
		private WiringCreatePanel.WiringPatterns wiringPattern;
		/// <summary>
		/// Supplies the document settings, the board type setting and the board management entity
		/// used by the load button handler.
		/// </summary>
		private ElectricCommand command;

		#endregion

		#region コンポーネントの初期化

		/// <summary>
		/// 配線設定ダイアログの初期化
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new(typeof(WiringCreateDetailDialog));
			helpIcon1 = new HelpIcon();
			distanceComboBox = new ComboBoxWithHeadline();
			radiusComboBox = new ComboBoxWithHeadline();
			angleComboBox = new ComboBoxWithHeadline();
			angleCheckBox = new CheckBox();
			articleMarkCheckBox = new CheckBox();
			label2 = new Label();
			radioButtonCurve = new RadioButton();
			radioButtonLine = new RadioButton();
			panel1 = new Panel();
			panel2 = new Panel();
			circuitNumberInfoButton = new ElectricCircuitNumberInfoButton();
			SuspendLayout();
			//
			// helpIcon1
			//
			resources.ApplyResources(helpIcon1, "helpIcon1");
			helpIcon1.Name = "helpIcon1";
			helpIcon1.PageName = "WiringCreatePanel";
			//
			// distanceComboBox
			//
			resources.ApplyResources(distanceComboBox, "distanceComboBox");
			distanceComboBox.MaxLength = 23;
			distanceComboBox.Name = "distanceComboBox";
			distanceComboBox.Style = ValueBoxStyle.DropDownList;
			distanceComboBox.ValueType = Forms.Controls.ValueType.PositiveNumber;
			distanceComboBox.TextChanged += new EventHandler(DistanceComboBox_TextChanged);
			//
			// radiusComboBox
			//
			resources.ApplyResources(radiusComboBox, "radiusComboBox");
			radiusComboBox.MaxLength = 23;
			radiusComboBox.Name = "radiusComboBox";
			radiusComboBox.Style = ValueBoxStyle.DropDownList;
			radiusComboBox.ValueType = Forms.Controls.ValueType.PositiveNumber;
			radiusComboBox.TextChanged += new EventHandler(RadiusComboBox_TextChanged);
			//
			// angleComboBox
			//
			resources.ApplyResources(angleComboBox, "angleComboBox");
			angleComboBox.MaxLength = 23;
			angleComboBox.Name = "angleComboBox";
			angleComboBox.Style = ValueBoxStyle.DropDownList;
			angleComboBox.ValueType = Forms.Controls.ValueType.PositiveNumber;
			angleComboBox.TextChanged += new EventHandler(angleComboBox_TextChanged);
			//
			// angleCheckBox
			//
			resources.ApplyResources(angleCheckBox, "angleCheckBox");
			angleCheckBox.Name = "angleCheckBox";
			angleCheckBox.UseVisualStyleBackColor = true;
			angleCheckBox.CheckedChanged += new EventHandler(AngleCheckBox_CheckedChanged);
			//
			// articleMarkCheckBox
			//
			resources.ApplyResources(articleMarkCheckBox, "articleMarkCheckBox");
			articleMarkCheckBox.Name = "articleMarkCheckBox";
			articleMarkCheckBox.UseVisualStyleBackColor = true;
			articleMarkCheckBox.CheckedChanged += new EventHandler(ArticleMarkCheckBox_CheckedChanged);
			//
			// label2
			//
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			//
			// radioButtonCurve
			//
			resources.ApplyResources(radioButtonCurve, "radioButtonCurve");
			radioButtonCurve.Name = "radioButtonCurve";
			radioButtonCurve.TabStop = true;
			radioButtonCurve.UseVisualStyleBackColor = true;
			radioButtonCurve.CheckedChanged += new EventHandler(radioButtonCurve_CheckedChanged);
			//
			// radioButtonLine
			//
			resources.ApplyResources(radioButtonLine, "radioButtonLine");
			radioButtonLine.Name = "radioButtonLine";
			radioButtonLine.TabStop = true;
			radioButtonLine.UseVisualStyleBackColor = true;
			radioButtonLine.CheckedChanged += new EventHandler(radioButtonCurve_CheckedChanged);
			//
			// panel1
			//
			resources.ApplyResources(panel1, "panel1");
			panel1.BorderStyle = BorderStyle.FixedSingle;
			panel1.Name = "panel1";
			//
			// panel2
			//
			resources.ApplyResources(panel2, "panel2");
			panel2.BorderStyle = BorderStyle.FixedSingle;
			panel2.Name = "panel2";
			//
			// circuitNumberInfoButton
			//
			resources.ApplyResources(circuitNumberInfoButton, "circuitNumberInfoButton");
			circuitNumberInfoButton.Name = "circuitNumberInfoButton";
			circuitNumberInfoButton.LoadDropDownButtonClicked += new EventHandler(CircuitNumberInfoButton_LoadDropDownButtonClicked);
			circuitNumberInfoButton.CircuitNumberInfoChanged += new EventHandler(CircuitNumberInfoButton_CircuitNumberInfoChanged);
			//
			// WiringCreateDetailDialog
			//
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Dpi;
			ControlBox = false;
			Controls.Add(circuitNumberInfoButton);
			Controls.Add(panel2);
			Controls.Add(panel1);
			Controls.Add(radioButtonLine);
			Controls.Add(radioButtonCurve);
			Controls.Add(label2);
			Controls.Add(articleMarkCheckBox);
			Controls.Add(distanceComboBox);
			Controls.Add(radiusComboBox);
			Controls.Add(angleComboBox);
			Controls.Add(angleCheckBox);
			Controls.Add(helpIcon1);
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "WiringCreateDetailDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// このクラスのインスタンス用の基になるメモリから必要なメソッドとリソースを呼び出す Dispose メソッドをオーバーライドします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region リソースデザイナで使用されています

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container? components = null;
		private HelpIcon helpIcon1;
		private ComboBoxWithHeadline distanceComboBox;
		private ComboBoxWithHeadline radiusComboBox;
		private ComboBoxWithHeadline angleComboBox;
		private CheckBox angleCheckBox;
		private CheckBox articleMarkCheckBox;
		private Label label2;
		private RadioButton radioButtonCurve;
		private RadioButton radioButtonLine;
		private Panel panel1;
		private Panel panel2;
		/// <summary>
		/// Holds the circuit number info and its choice lists. It raises LoadDropDownButtonClicked
		/// and CircuitNumberInfoChanged, both handled above.
		/// </summary>
		private ElectricCircuitNumberInfoButton circuitNumberInfoButton;
		#endregion
		/// <summary>
		/// The angle has no clamp to zero, unlike the distance and radius. Its parsed value is
		/// passed through the Angle setter and listeners are notified.
		/// </summary>
		private void angleComboBox_TextChanged(object sender, EventArgs e)
		{
			Angle = angleComboBox.ValueDouble;
			ParamChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Both radio buttons share this handler. A switch raises CheckedChanged on both, so
		/// ParamChanged fires twice.
		/// </summary>
		private void radioButtonCurve_CheckedChanged(object sender, EventArgs e)
		{
			ParamChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Changes only whether the radius can be edited. The current value is kept and still
		/// returned by BendRadius.
		/// </summary>
		public void EnableBendRadius(bool enable)
		{
			this.radiusComboBox.Enabled = enable;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The line and curve buttons and their label are enabled or disabled together, so the
		/// group never looks partly usable.
		/// </summary>
		public void EnableCurveMode(bool enable)
		{
			this.radioButtonCurve.Enabled = enable;
			this.radioButtonLine.Enabled = enable;
			this.label2.Enabled = enable;
			GC.KeepAlive(this);
		}
	}
}
