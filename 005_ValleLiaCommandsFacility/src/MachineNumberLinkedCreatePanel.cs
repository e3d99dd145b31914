/*
 * Edits the settings for a machine-number mark: its shape, the size fields for that shape, a row
 * count of one to three, and the two row delimiters. The constructor fills the drop-down lists.
 * AcquireParameters loads the values from the settings provider passed to the constructor, and
 * UpdateParameters writes them back under the same keys. Every edit raises PanelChanged so the
 * host can react. The delimiters live in rowDelimiter and are edited in a separate drop-down
 * dialog whose changes are copied back through Dialog_Changed.
 */
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Entities.Facility.MachineNumberLinked;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 機器番号設定画面用ユーザコントロールです。
	/// </summary>
	public partial class MachineNumberLinkedCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey, IReflectableChildPanel
	{
		/// <summary>
		/// Holds the first and second row delimiters. It stays all zero until AcquireParameters,
		/// the indexer setter or Dialog_Changed fills it.
		/// </summary>
		private int[] rowDelimiter;
		/// <summary>
		/// Settings store read by AcquireParameters and written by UpdateParameters. No method here
		/// checks it for null.
		/// </summary>
		private SettingsProvider databaseSetting;

		/// <summary>
		/// 機器番号設定パネルのコンストラクタです。
		/// </summary>
		public MachineNumberLinkedCreatePanel(SettingsProvider settings)
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			Text = "機器番号";

			//　マーク寸法のコンボボックスを設定します。
			for (var i = 6; i <= 30; i++)
			{
				// Each size box gets the same 25 preset values, 6 through 30. Because the boxes
				// use the DropDown style, the user can still type other values.
				comboBoxDiameterCircle.Items.Add(i);
				comboBoxHeightEllipse.Items.Add(i);
				comboBoxWidthEllipse.Items.Add(i);
				comboBoxHeightCapsule.Items.Add(i);
				comboBoxWidthCapsule.Items.Add(i);
				comboBoxWidthCube.Items.Add(i);
				comboBoxHeightCube.Items.Add(i);
				comboBoxDiameterHexagonal.Items.Add(i);
			}

			//　段数のコンボボックスを設定します。
			comboBoxRowCount.Items.AddRange(new string[] { "１段", "２段", "３段" });

			// The shape names come from the application value list, so the order of that list must
			// match the order of the image keys set in the designer.
			foreach (var item in Application.ValueLists["MachineNumberLinkedMarkType"])
			{
				comboBoxMarkType.Items.Add(item.Name);
			}

			rowDelimiter = new int[2];
			databaseSetting = settings;
		}

		/// <summary>
		/// 機器番号形状を返します。
		/// </summary>
		public MarkTypes MarkType
		{
			get
			{
				// Maps the selected index to the enum through GetMarkType. Display order and enum
				// order are therefore linked only through that method.
				return GetMarkType(comboBoxMarkType.Selected);
			}
		}

		/// <summary>
		/// 機器番号形状コンボボックスのインデックスを設定します。
		/// </summary>
		public int MarkTypeIndex
		{
			get
			{
				return comboBoxMarkType.Selected;
			}
			set
			{
				comboBoxMarkType.Selected = value;
			}
		}

		/// <summary>
		/// 円マークの直径を返します。
		/// </summary>
		public double MarkDiameterCircle
		{
			get
			{
				return comboBoxDiameterCircle.ValueDouble;
			}
			set
			{
				comboBoxDiameterCircle.ValueDouble = value;
			}
		}

		/// <summary>
		/// 六角形マークの直径を返します。
		/// </summary>
		public double MarkDiameterHexagonal
		{
			get
			{
				return comboBoxDiameterHexagonal.ValueDouble;
			}
			set
			{
				comboBoxDiameterHexagonal.ValueDouble = value;
			}
		}

		/// <summary>
		/// 楕円マークの幅を返します。
		/// </summary>
		public double MarkWidthEllipse
		{
			get
			{
				return comboBoxWidthEllipse.ValueDouble;
			}
			set
			{
				comboBoxWidthEllipse.ValueDouble = value;
			}
		}

		/// <summary>
		/// カプセル型マークの幅を返します。
		/// </summary>
		public double MarkWidthCapsule
		{
			get
			{
				return comboBoxWidthCapsule.ValueDouble;
			}
			set
			{
				comboBoxWidthCapsule.ValueDouble = value;
			}
		}

		/// <summary>
		/// 矩形の幅を返します。
		/// </summary>
		public double MarkWidthCube
		{
			get
			{
				return comboBoxWidthCube.ValueDouble;
			}
			set
			{
				comboBoxWidthCube.ValueDouble = value;
			}
		}

		/// <summary>
		/// 楕円マークの高さを返します。
		/// </summary>
		public double MarkHeightEllipse
		{
			get
			{
				return comboBoxHeightEllipse.ValueDouble;
			}
			set
			{
				comboBoxHeightEllipse.ValueDouble = value;
			}
		}

		/// <summary>
		/// カプセル型マークの高さを返します。
		/// </summary>
		public double MarkHeightCapsule
		{
			get
			{
				return comboBoxHeightCapsule.ValueDouble;
			}
			set
			{
				comboBoxHeightCapsule.ValueDouble = value;
			}
		}

		/// <summary>
		/// 矩形の高さを返します。
		/// </summary>
		public double MarkHeightCube
		{
			get
			{
				return comboBoxHeightCube.ValueDouble;
			}
			set
			{
				comboBoxHeightCube.ValueDouble = value;
			}
		}

		/// <summary>
		/// 行数コンボボックスのインデックスを設定します。
		/// </summary>
		public int RowCountIndex
		{
			get
			{
				return comboBoxRowCount.SelectedIndex;
			}
			set
			{
				comboBoxRowCount.SelectedIndex = value;
			}
		}

		/// <summary>
		/// 行数を返します。
		/// </summary>
		public int RowCount
		{
			get
			{
				// The row count is the index plus one: index 0 gives 1 row and index 2 gives 3
				// rows. With no selection (index -1), it falls back to 1.
				if (comboBoxRowCount.SelectedIndex >= 0)
				{
					return comboBoxRowCount.SelectedIndex + 1;
				}
				return 1;
			}
		}

		/// <summary>
		/// 行間を設定または返します。
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RowDelimiter")]
		public int this[int index]
		{
			get
			{
				// Out-of-range reads return 1 instead of throwing.
				if (index >= 0 && index < rowDelimiter.Length)
				{
					return rowDelimiter[index];
				}
				return 1;
			}
			set
			{
				// A write is silently dropped unless the index is 0 or 1, the matching value list
				// exists, and that list contains the value as a string. For example, this[0] = 5
				// is stored only if the first-row list contains "5".
				if (index >= 0 && index < rowDelimiter.Length)
				{
					string category;
					switch (index)
					{
						case 0:
							category = "MachineNumberFirstRow";
							break;
						case 1:
							category = "MachineNumberSecondRow";
							break;
						default:
							return;
					}
					if (Application.ValueLists.Contains(category))
					{
						if (Application.ValueLists[category].ContainsValue(value.ToString()))
						{
							rowDelimiter[index] = value;
						}
					}
				}
			}
		}

		/// <summary>
		/// パネルの内容が変化したときに発生します。
		/// </summary>
		public event EventHandler PanelChanged;

		/// <summary>
		/// 設定値を取得します。
		/// </summary>
		public virtual void AcquireParameters()
		{
			// The defaults apply when a key is missing: shape index 0, diameters and heights 10,
			// widths 20.
			this.comboBoxMarkType.Selected = this.databaseSetting.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType",
				0);
			this.comboBoxDiameterCircle.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter",
				10);
			this.comboBoxDiameterHexagonal.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter",
				10);
			this.comboBoxHeightEllipse.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight",
				10);
			this.comboBoxHeightCapsule.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight",
				10);
			this.comboBoxHeightCube.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight",
				10);
			this.comboBoxWidthEllipse.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth",
				20);
			this.comboBoxWidthCapsule.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth",
				20);
			this.comboBoxWidthCube.ValueDouble = this.databaseSetting.GetDouble("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth",
				20);
			// The row count is stored as a combo index, so the default of 1 means two rows.
			this.comboBoxRowCount.SelectedIndex = databaseSetting.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowCount",
				1);
			// These values bypass the value-list check that the indexer setter performs.
			this.rowDelimiter[0] = this.databaseSetting.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter1st",
				1);
			this.rowDelimiter[1] = this.databaseSetting.GetInt32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter2nd",
				1);
			// Called directly so the size boxes match the loaded shape and PanelChanged fires,
			// whether or not setting Selected above raised the event itself.
			ComboBoxMarkType_SelectedChanged(null, null);
		}

		/// <summary>
		/// 設定値を保存します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			this.databaseSetting.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.MarkType",
				this.comboBoxMarkType.Selected);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CircleDiameter",
				this.comboBoxDiameterCircle.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseHeight",
				this.comboBoxHeightEllipse.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.EllipseWidth",
				this.comboBoxWidthEllipse.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleHeight",
				this.comboBoxHeightCapsule.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CapsuleWidth",
				this.comboBoxWidthCapsule.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeWidth",
				this.comboBoxWidthCube.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.CubeHeight",
				this.comboBoxHeightCube.ValueDouble);
			this.databaseSetting.set_Double("CmdPanel.Facility.MachineNumberCreatePanel.HexagonalDiameter",
				this.comboBoxDiameterHexagonal.ValueDouble);
			// The index is saved, not the row count, to match how AcquireParameters reads it back.
			this.databaseSetting.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowCount",
				comboBoxRowCount.SelectedIndex);
			this.databaseSetting.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter1st",
				this.rowDelimiter[0]);
			this.databaseSetting.set_Int32("CmdPanel.Facility.MachineNumberCreatePanel.RowDelimiter2nd",
				this.rowDelimiter[1]);
		}

		/// <summary>
		/// Enter キーによるフォーカス移動を行うための情報を設定します。
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Each width/height pair shares a group number: 0 for the rectangle, 1 for the ellipse
			// and 2 for the capsule. The circle and hexagon boxes are not registered.
			list.Add(this.comboBoxWidthCube, 0);
			list.Add(this.comboBoxHeightCube, 0);
			list.Add(this.comboBoxWidthEllipse, 1);
			list.Add(this.comboBoxHeightEllipse, 1);
			list.Add(this.comboBoxWidthCapsule, 2);
			list.Add(this.comboBoxHeightCapsule, 2);
		}

		/// <summary>
		/// パネルの内容に従って、コントロールの表示・非表示を切り替えます。
		/// </summary>
		/// <param name="checkedIDs">チェックされているチェックボックスの ID のコレクションです。</param>
		public virtual void ReflectParameters(ValleLia.Tools.StringCollection checkedIDs)
		{
			// Reloads the saved values only when that particular check box ID is present.
			// Otherwise the current control values are kept.
			if (checkedIDs.Contains("Commands.Facility.MachineNumberLinkedCreateDrawingInitialPanel"))
			{
				this.AcquireParameters();
			}
		}

		/// <summary>
		/// 各段の区切りを設定するダイアログボックスを表示します。
		/// </summary>
		private void ShowDropDown()
		{
			// A new dialog is created on every click. Its position is computed from the button's
			// screen rectangle so it drops down from the button.
			MachineNumberLinkedDelimiterDialog dialog = new MachineNumberLinkedDelimiterDialog();
			Size sizeDialog = dialog.Size;
			Rectangle buttonBounds = this.flatButtonRowDlg.Bounds;
			dialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(buttonBounds), sizeDialog);
			// The second delimiter only matters with three rows, so it is editable only when
			// RowCount is 3.
			bool enableSecondRow = (this.RowCount == 3);
			dialog.EnableSecondRow(enableSecondRow);
			// The delimiters are narrowed to ushort for the dialog.
			dialog.FirstRow = (ushort)this.rowDelimiter[0];
			dialog.SecondRow = (ushort)this.rowDelimiter[1];
			dialog.DialogChanged += new EventHandler(this.Dialog_Changed);
			// Shown modeless with this panel as owner. Changes arrive through Dialog_Changed
			// rather than a dialog result.
			dialog.Show(this);
		}

		/// <summary>
		/// マーク形状のコンボボックスの値が変更された時に発生します。
		/// </summary>
		private void ComboBoxMarkType_SelectedChanged(object sender, EventArgs e)
		{
			// Exactly one shape's size boxes are visible at a time. Only the circle and hexagon
			// have labels toggled here.
			this.comboBoxDiameterCircle.Visible = (this.MarkType == MarkTypes.Circle);
			this.labelDiameterCircle.Visible = (this.MarkType == MarkTypes.Circle);
			this.comboBoxHeightEllipse.Visible = (this.MarkType == MarkTypes.Ellipse);
			this.comboBoxWidthEllipse.Visible = (this.MarkType == MarkTypes.Ellipse);
			this.comboBoxHeightCapsule.Visible = (this.MarkType == MarkTypes.Capsule);
			this.comboBoxWidthCapsule.Visible = (this.MarkType == MarkTypes.Capsule);
			this.comboBoxWidthCube.Visible = (this.MarkType == MarkTypes.Cube);
			this.comboBoxHeightCube.Visible = (this.MarkType == MarkTypes.Cube);
			this.labelDiameterHexagonal.Visible = (this.MarkType == MarkTypes.Hexagonal);
			this.comboBoxDiameterHexagonal.Visible = (this.MarkType == MarkTypes.Hexagonal);
			// PanelChanged is raised with null event args, here and in the other handlers.
			PanelChanged?.Invoke(this, null);
		}

		/// <summary>
		/// コンボボックスの値が変更された時に発生します。
		/// </summary>
		private void ComboBox_TextChanged(object sender, EventArgs e)
		{
			// Shared by all eight size boxes, so any typed or picked size notifies the host.
			PanelChanged?.Invoke(this, null);
		}

		private void RadioButtonAttach_CheckedChanged(object sender, EventArgs e)
		{
			PanelChanged?.Invoke(this, null);
		}

		/// <summary>
		/// 行数コンボボックスの値が変更された時に発生します。
		/// </summary>
		private void ComboBoxRowCount_SelectedIndexChanged(object sender, EventArgs e)
		{
			//　区切り文字ボタンの有無を決定します。
			this.flatButtonRowDlg.Enabled = (this.RowCount > 1);
			// The delimiter button stays disabled for a single row, because there is nothing to
			// separate.
			PanelChanged?.Invoke(this, null);
		}

		/// <summary>
		/// 区切りボタンが Click された時に発生します。
		/// </summary>
		private void FlatButtonRowDlg_Click(object sender, EventArgs e)
		{
			this.ShowDropDown();
		}

		/// <summary>
		/// 各段の区切りにより表示内容が変更された時に発生します。
		/// </summary>
		public void Dialog_Changed(Object sender, EventArgs e)
		{
			// Senders other than the delimiter dialog are ignored.
			MachineNumberLinkedDelimiterDialog dialog = sender as MachineNumberLinkedDelimiterDialog;
			if (dialog != null)
			{
				// The values are copied straight back without the value-list check in the indexer.
				// They are saved later only if UpdateParameters is called.
				rowDelimiter[0] = dialog.FirstRow;
				rowDelimiter[1] = dialog.SecondRow;
				// Unlike the other handlers, this one passes the dialog, not the panel, as the
				// sender of PanelChanged.
				PanelChanged?.Invoke(dialog, null);
			}
		}
	}
}
