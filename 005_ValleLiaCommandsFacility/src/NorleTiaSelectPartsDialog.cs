/*
 * Shows part rows in a virtual-mode grid where the user ticks rows and assigns each a placement
 * floor and room. Floor and room choices come from drop-down lists, and the OK button is enabled
 * only while at least one row is ticked and every ticked row names a room that exists on its
 * floor. The caller must call SetRoomEntities first, then SetSelectPartsInfos, and reads the
 * ticked rows back through GetSelectPartsInfos. The grid reads and writes selectPartsInfos and
 * selectRows, which are parallel arrays indexed by row. The reconnect-route checkbox is loaded
 * from Parameters when the form loads and saved back when it closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

using ValleLia.Tools;
using ValleLia.Entities.General;
using ValleLia.Drawing;

using System.Drawing;
using System.Runtime.ExceptionServices;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Zone = ValleLia.Entities.General.Zone;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// BIM部材選択ダイアログ クラス
	/// </summary>
	public class NorleTiaSelectPartsDialog : System.Windows.Forms.Form
	{
		#region フィールド
		/// <summary>
		/// Runs in virtual mode, so it holds no data itself; CellValueNeeded reads each cell from
		/// selectPartsInfos and selectRows, and CellValuePushed writes edits back.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;
		private ValleLia.Forms.Controls.FlatButton allSelectButton;
		private ValleLia.Forms.Controls.FlatButton allDeselectButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Backs ReconnectRoute; OnLoad replaces the designer's checked default with the stored
		/// parameter.
		/// </summary>
		private System.Windows.Forms.CheckBox connectCheckBox;
		private System.ComponentModel.Container components = null;
		#endregion

		#region 列インデックス
		/// <summary>
		/// These values must match the order in which InitializeDataGridView adds the columns,
		/// because every grid handler switches on them.
		/// </summary>
		private const int COL_INDEX_SELECT = 0;
		private const int COL_INDEX_NORLETIA_FLOOR = 1;
		private const int COL_INDEX_NORLETIA_ROOM_NAME = 2;
		private const int COL_INDEX_NORLETIA_ROOM_SYMBOL = 3;
		private const int COL_INDEX_FLOOR = 4;
		private const int COL_INDEX_ROOM = 5;
		private const int COL_INDEX_MODEL_NEW = 6;
		private const int COL_INDEX_COUNT_NEW = 7;
		private const int COL_INDEX_MODEL_OLD = 8;
		private const int COL_INDEX_COUNT_OLD = 9;
		#endregion

		/// <summary>
		/// Holds the floor drop-down candidates taken from FloorHeightSetting; the list is empty
		/// when no setting was given.
		/// </summary>
		private List<string> floors;
		/// <summary>
		/// Holds the room drop-down candidates, which are the names in the room category of
		/// ZoneSetting.
		/// </summary>
		private List<string> rooms;
		/// <summary>
		/// Maps each base floor to the set of room zone names on it, and ExistsRoom reads it; it
		/// stays null until SetRoomEntities runs, so any validation of a row with both floor and
		/// room filled needs that call first.
		/// </summary>
		private Dictionary<string, HashSet<string>> roomsByFloor;
		private NorleTiaSelectParts.SelectPartsInfo[] selectPartsInfos;
		/// <summary>
		/// Holds the tick state for each row at the same index in selectPartsInfos;
		/// SetSelectPartsInfos creates both arrays together, so their lengths match.
		/// </summary>
		private bool[] selectRows;

		#region NorleTiaSelectPartsDialog クラス
		/// <summary>
		/// NorleTiaSelectPartsDialog クラスの新しいインスタンスを初期化します。
		/// </summary>
		public NorleTiaSelectPartsDialog(FloorHeightSetting floorHeightSetting, ZoneSetting zoneSetting)
		{
			// The form disposes itself in finally if any step below throws, so controls that were
			// already created are released before the exception leaves the constructor.
			bool success = false;
			try
			{
				InitializeComponent();
				InitializeDataGridView();

				// InitializeComponent sets the border to None, so this line must run after it to
				// make the dialog resizable.
				this.FormBorderStyle = FormBorderStyle.Sizable;

				SetFloors(floorHeightSetting);
				SetRooms(zoneSetting);

				success = true;
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorleTiaSelectPartsDialog));
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.allSelectButton = new ValleLia.Forms.Controls.FlatButton();
			this.allDeselectButton = new ValleLia.Forms.Controls.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.connectCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeColumns = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.MultiSelect = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.VirtualMode = true;
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.DataGridView_CellPainting);
			this.dataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.DataGridView_CellToolTipTextNeeded);
			this.dataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.DataGridView_CellValueNeeded);
			this.dataGridView.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.DataGridView_CellValuePushed);
			this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridView_CurrentCellDirtyStateChanged);
			// 
			// allSelectButton
			// 
			resources.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.FlatStyle = false;
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allSelectButton.ButtonClick += new System.EventHandler(this.AllSelectButton_ButtonClick);
			// 
			// allDeselectButton
			// 
			resources.ApplyResources(this.allDeselectButton, "allDeselectButton");
			this.allDeselectButton.FlatStyle = false;
			this.allDeselectButton.Name = "allDeselectButton";
			this.allDeselectButton.TextHorizontalAlignment = global::ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allDeselectButton.ButtonClick += new System.EventHandler(this.AllDeselectButton_ButtonClick);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// connectCheckBox
			// 
			resources.ApplyResources(this.connectCheckBox, "connectCheckBox");
			this.connectCheckBox.Checked = true;
			this.connectCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.connectCheckBox.Name = "connectCheckBox";
			this.connectCheckBox.UseVisualStyleBackColor = true;
			// 
			// NorleTiaSelectPartsDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.connectCheckBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.allDeselectButton);
			this.Controls.Add(this.allSelectButton);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NorleTiaSelectPartsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// ルートを再接続する
		/// </summary>
		public bool ReconnectRoute
		{
			get
			{
				return this.connectCheckBox.Checked;
			}
			set
			{
				this.connectCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// 室エンティティを設定します。
		/// </summary>
		public void SetRoomEntities(IEnumerable<Zone> rooms)
		{
			// Each call rebuilds the map from scratch and discards any earlier contents.
			this.roomsByFloor = new Dictionary<string, HashSet<string>>();

			var enumerator = rooms.GetEnumerator();
			try
			{
				HashSet<string> dic = null;
				while (enumerator.MoveNext())
				{
					var zone = enumerator.Current;
					// Zones that are not rooms are ignored.
					if (!zone.IsRoom)
					{
						continue;
					}
					string floor = zone.BaseFloor;
					dic = null;
					// The first room seen on a floor creates that floor's set, and repeated names
					// collapse; for example, zones A on 1F, B on 1F and A on 1F give {1F: {A, B}}.
					if (this.roomsByFloor.TryGetValue(floor, out dic) == false)
					{
						dic = new HashSet<string>();
						this.roomsByFloor.Add(floor, dic);
					}
					dic.Add(zone.ZoneName);
				}
			}
			finally
			{
				if (enumerator != null) enumerator.Dispose();
			}
		}

		/// <summary>
		/// 部材情報を設定します。
		/// </summary>
		public void SetSelectPartsInfos(NorleTiaSelectParts.SelectPartsInfo[] infos)
		{
			// The dialog keeps the Clone() result of each info, so floor and room edits made here
			// are applied to those objects.
			this.selectPartsInfos = new NorleTiaSelectParts.SelectPartsInfo[infos.Length];
			this.selectRows = new bool[infos.Length];
			for (int i = 0; i < infos.Length; i++)
			{
				this.selectPartsInfos[i] = infos[i].Clone();
				// A row starts ticked only when its parts exist; CellValuePushed and the
				// select-all button never tick a row without parts.
				this.selectRows[i] = this.selectPartsInfos[i].ExistsParts;
			}
			// Setting RowCount makes the virtual grid ask for cell values, so both arrays must
			// already be filled.
			dataGridView.RowCount = this.selectPartsInfos.Length;
			UpdateButtonEnable();
		}

		/// <summary>
		/// Returns the ticked rows in their original order, together with any floor and room edits;
		/// for example, ticks {true, false, true} return rows 0 and 2.
		/// </summary>
		public NorleTiaSelectParts.SelectPartsInfo[] GetSelectPartsInfos()
		{
			var infos = new List<NorleTiaSelectParts.SelectPartsInfo>();
			for (int i = 0; i < this.selectPartsInfos.Length; i++)
			{
				if (this.selectRows[i])
				{
					infos.Add(this.selectPartsInfos[i]);
				}
			}
			return infos.ToArray();
		}

		private void InitializeDataGridView()
		{
			// The default header style is taken, centered, and assigned back so that the grid uses
			// the change.
			var headerStyle = this.dataGridView.ColumnHeadersDefaultCellStyle;
			headerStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			this.dataGridView.ColumnHeadersDefaultCellStyle = headerStyle;

			var checkCol = new DataGridViewCheckBoxColumn();
			checkCol.Name = "CheckBox";
			checkCol.HeaderText = "";
			// Converts the 22-pixel logical width to device pixels so the checkbox column scales
			// with DPI.
			checkCol.Width = ValleLia.Application.DpiHelper.ToDevice(22);
			this.dataGridView.Columns.Add(checkCol);

			var norleTiaFloorCol = new DataGridViewTextBoxColumn();
			norleTiaFloorCol.Name = "FloorByNorleTia";
			norleTiaFloorCol.HeaderText = "フロア(NORLETIA)";
			norleTiaFloorCol.FillWeight = 100;
			norleTiaFloorCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			norleTiaFloorCol.ReadOnly = true;
			this.dataGridView.Columns.Add(norleTiaFloorCol);

			var norleTiaRoomNameCol = new DataGridViewTextBoxColumn();
			norleTiaRoomNameCol.Name = "RoomNameByNorleTia";
			norleTiaRoomNameCol.HeaderText = "室名(NORLETIA)";
			norleTiaRoomNameCol.FillWeight = 100;
			norleTiaRoomNameCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			norleTiaRoomNameCol.ReadOnly = true;
			this.dataGridView.Columns.Add(norleTiaRoomNameCol);

			var norleTiaRoomSymbolCol = new DataGridViewTextBoxColumn();
			norleTiaRoomSymbolCol.Name = "RoomSymbolByNorleTia";
			norleTiaRoomSymbolCol.HeaderText = "室記号(NORLETIA)";
			norleTiaRoomSymbolCol.FillWeight = 100;
			norleTiaRoomSymbolCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			norleTiaRoomSymbolCol.ReadOnly = true;
			this.dataGridView.Columns.Add(norleTiaRoomSymbolCol);

			// The floor and room columns are read-only text; users change them only through the
			// drop-down button, which DropDownFloor and DropDownRoom handle.
			var floorCol = new DataGridViewCustomTextColumn();
			floorCol.Name = "Floor";
			floorCol.HeaderText = "フロア(配置)";
			floorCol.FillWeight = 100;
			floorCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			floorCol.ReadOnly = true;
			floorCol.ShowDropDownButton = true;
			floorCol.DropDownButtonClicked += DropDownFloor;
			this.dataGridView.Columns.Add(floorCol);

			var roomCol = new DataGridViewCustomTextColumn();
			roomCol.Name = "Room";
			roomCol.HeaderText = "部屋(配置)";
			roomCol.FillWeight = 100;
			roomCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			roomCol.ReadOnly = true;
			roomCol.ShowDropDownButton = true;
			roomCol.DropDownButtonClicked += DropDownRoom;
			this.dataGridView.Columns.Add(roomCol);

			var modelCol = new DataGridViewTextBoxColumn();
			modelCol.Name = "Model";
			modelCol.HeaderText = "型番(配置)";
			modelCol.FillWeight = 100;
			modelCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			modelCol.ReadOnly = true;
			this.dataGridView.Columns.Add(modelCol);

			// A fill weight of 80 against 100 on the other columns makes the count columns
			// narrower.
			var countNewCol = new DataGridViewTextBoxColumn();
			countNewCol.Name = "Count";
			countNewCol.HeaderText = "台数(配置)";
			countNewCol.FillWeight = 80;
			countNewCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			countNewCol.ReadOnly = true;
			this.dataGridView.Columns.Add(countNewCol);

			var modelOldCol = new DataGridViewTextBoxColumn();
			modelOldCol.Name = "ModelByOld";
			modelOldCol.HeaderText = "型番(変更前)";
			modelOldCol.FillWeight = 100;
			modelOldCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			modelOldCol.ReadOnly = true;
			this.dataGridView.Columns.Add(modelOldCol);

			var countOldCol = new DataGridViewTextBoxColumn();
			countOldCol.Name = "CountByOld";
			countOldCol.HeaderText = "台数(配置)";
			countOldCol.FillWeight = 80;
			countOldCol.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			countOldCol.ReadOnly = true;
			this.dataGridView.Columns.Add(countOldCol);
		}

		private void SetFloors(FloorHeightSetting floorHeightSetting)
		{
			// The list is created even when the setting is null, so the drop-down always has a
			// non-null source.
			this.floors = new List<string>();
			if (floorHeightSetting == null)
			{
				return;
			}
			this.floors.AddRange(floorHeightSetting.GetNamesArray());
		}

		private void SetRooms(ZoneSetting zoneSetting)
		{
			this.rooms = new List<string>();
			if (zoneSetting == null)
			{
				return;
			}
			// Room names come only from the category and are not filtered by floor, so a chosen
			// room can still fail ExistsRoom for the row's floor.
			var category = zoneSetting.GetRoomCategory();
			if (category == null)
			{
				return;
			}
			for (int i = 0; i < category.Count; i++)
			{
				this.rooms.Add(category[i].Name);
			}
		}

		/// <summary>
		/// 室が存在するかどうかを返します。
		/// </summary>
		private bool ExistsRoom(String floor, String room)
		{
			// A null or empty floor or room counts as missing, so an unassigned row is shown in
			// red and blocks OK.
			if (String.IsNullOrEmpty(floor))
			{
				return false;
			}
			if (String.IsNullOrEmpty(room))
			{
				return false;
			}

			HashSet<string> dic = null;
			// A floor with no room zones has no entry, so every room on it counts as missing.
			if (!this.roomsByFloor.TryGetValue(floor, out dic))
			{
				return false;
			}

			return dic.Contains(room);
		}

		/// <summary>
		/// 部材情報のチェックを行います。
		/// </summary>
		private bool ValidateSelectPartsInfos()
		{
			// Counts the ticked rows that passed every check.
			int count = 0;
			for (int i = 0; i < this.selectPartsInfos.Length; i++)
			{
				if (!this.selectRows[i])
				{
					continue;
				}
				// The first ticked row without a floor or room makes the whole check fail at once.
				if (String.IsNullOrEmpty(this.selectPartsInfos[i].Floor) || String.IsNullOrEmpty(this.selectPartsInfos[i].Room))
				{
					return false;
				}
				var info = this.selectPartsInfos[i];
				if (!ExistsRoom(this.selectPartsInfos[i].Floor, info.Room))
				{
					return false;
				}
				count++;
			}
			// If nothing is ticked the result is false; for example, with rows 0 and 2 ticked and
			// both valid the count is 2 and OK is enabled, but if row 2's room is not on its floor
			// the check fails.
			return count >= 1;
		}

		/// <summary>
		/// OKボタンの有効・無効を設定します。
		/// </summary>
		private void UpdateButtonEnable()
		{
			// Every handler that changes a tick, floor or room calls this method to keep OK in
			// step.
			okButton.Enabled = ValidateSelectPartsInfos();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Uses the same key as OnFormClosed, with true passed as the second argument; the
			// loaded value overrides the designer's checked default.
			const string Section = "Cmd.Facility.NorleTiaSelectParts.ReconnectRoute";
			this.ReconnectRoute = Parameters.GetBoolean(Section, true);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			const string Section = "Cmd.Facility.NorleTiaSelectParts.ReconnectRoute";
			// The value is saved before the base close runs, and it is saved whether the dialog
			// ended with OK or Cancel.
			Parameters.set_Boolean(Section, this.ReconnectRoute);
			base.OnFormClosed(e);
		}

		private void DropDownFloor(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			// Negative indexes come from header clicks, and no list opens for them.
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				var dropDown = new DropDownFormListBox();
				// The cell rectangle is in grid coordinates; shifting it by the grid's screen
				// position places the list under the cell on screen.
				Rectangle rt = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Point p = this.PointToScreen(this.dataGridView.Location);
				rt.Offset(p);
				dropDown.SetDropDownItems(this.floors);
				dropDown.CalcBounds(rt);
				// The choice goes to FloorSelected, which applies it to the grid's current row.
				dropDown.Selected += FloorSelected;
				dropDown.Show();
			}
		}

		private void DropDownRoom(object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				var dropDown = new DropDownFormListBox();
				Rectangle rt = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Point p = this.PointToScreen(this.dataGridView.Location);
				rt.Offset(p);
				// Every room category name is listed, whatever floor the row has.
				dropDown.SetDropDownItems(this.rooms);
				dropDown.CalcBounds(rt);
				dropDown.Selected += RoomSelected;
				dropDown.Show();
			}
		}

		private void FloorSelected(object sender, SelectedIndexEventArgs e)
		{
			// An index outside the floors list is ignored.
			if (e.Index < 0 || e.Index >= this.floors.Count)
			{
				return;
			}

			// The target row is the grid's current cell row, not a value carried by the drop-down.
			int curRowIndex = this.dataGridView.CurrentCellAddress.Y;
			if (curRowIndex < 0)
			{
				return;
			}

			// Indoor rows are grouped by NORLETIA floor and room symbol, and outdoor units by
			// NORLETIA floor and room name; the current row's kind decides which key is compared.
			bool isIndoor = true;
			string norleTiaFloor = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaFloor;
			string norleTiaRoom = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaRoomSymbol;
			if (this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].IsOutdoorUnit)
			{
				isIndoor = false;
				norleTiaRoom = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaRoomName;
			}
			// The floor is written to every row in the group, ticked or not; for example, if rows
			// 0 and 3 share floor 2F and symbol R1, choosing on row 0 updates both.
			for (int i = 0; i < this.selectPartsInfos.Length; i++)
			{
				if (this.selectPartsInfos[i].NorleTiaFloor == norleTiaFloor)
				{
					if (isIndoor)
					{
						if (selectPartsInfos[i].NorleTiaRoomSymbol != norleTiaRoom)
						{
							continue;
						}
					}
					else
					{
						if (selectPartsInfos[i].NorleTiaRoomName != norleTiaRoom)
						{
							continue;
						}
					}

					this.selectPartsInfos[i].Floor = this.floors[e.Index];
				}
			}

			// Both columns are repainted because the red highlight depends on floor and room
			// together.
			this.dataGridView.InvalidateColumn(COL_INDEX_FLOOR);
			this.dataGridView.InvalidateColumn(COL_INDEX_ROOM);
			UpdateButtonEnable();
		}

		/// <summary>
		/// Works like FloorSelected, but writes the chosen room name to every row in the same
		/// group.
		/// </summary>
		private void RoomSelected(object sender, SelectedIndexEventArgs e)
		{
			if (e.Index < 0 || e.Index >= this.rooms.Count)
			{
				return;
			}

			int curRowIndex = this.dataGridView.CurrentCellAddress.Y;
			if (curRowIndex < 0)
			{
				return;
			}

			bool isIndoor = true;
			string norleTiaFloor = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaFloor;
			string norleTiaRoom = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaRoomSymbol;
			if (this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].IsOutdoorUnit)
			{
				isIndoor = false;
				norleTiaRoom = this.selectPartsInfos[this.dataGridView.CurrentCellAddress.Y].NorleTiaRoomName;
			}
			for (int i = 0; i < this.selectPartsInfos.Length; i++)
			{
				if (this.selectPartsInfos[i].NorleTiaFloor == norleTiaFloor)
				{
					if (isIndoor)
					{
						if (selectPartsInfos[i].NorleTiaRoomSymbol != norleTiaRoom)
						{
							continue;
						}
					}
					else
					{
						if (selectPartsInfos[i].NorleTiaRoomName != norleTiaRoom)
						{
							continue;
						}
					}

					this.selectPartsInfos[i].Room = this.rooms[e.Index];
				}
			}

			this.dataGridView.InvalidateColumn(COL_INDEX_FLOOR);
			this.dataGridView.InvalidateColumn(COL_INDEX_ROOM);
			UpdateButtonEnable();
		}

		#region DataGridView　イベント
		private void DataGridView_CellValueNeeded(object sender, System.Windows.Forms.DataGridViewCellValueEventArgs e)
		{
			// Ignores requests that arrive before data is set or for rows past the array.
			if (this.selectPartsInfos == null || e.RowIndex < 0 || e.RowIndex >= this.selectPartsInfos.Length)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_SELECT:
					// The checkbox shows selectRows, not a field of the info.
					e.Value = this.selectRows[e.RowIndex];
					break;
				case COL_INDEX_NORLETIA_FLOOR:
					e.Value = this.selectPartsInfos[e.RowIndex].NorleTiaFloor;
					break;
				case COL_INDEX_NORLETIA_ROOM_NAME:
					e.Value = this.selectPartsInfos[e.RowIndex].NorleTiaRoomName;
					break;
				case COL_INDEX_NORLETIA_ROOM_SYMBOL:
					e.Value = this.selectPartsInfos[e.RowIndex].NorleTiaRoomSymbol;
					break;
				case COL_INDEX_FLOOR:
					e.Value = this.selectPartsInfos[e.RowIndex].Floor;
					break;
				case COL_INDEX_ROOM:
					e.Value = this.selectPartsInfos[e.RowIndex].Room;
					break;
				case COL_INDEX_MODEL_NEW:
					e.Value = this.selectPartsInfos[e.RowIndex].NewModel;
					break;
				case COL_INDEX_COUNT_NEW:
					// Count columns show the length of the GUID arrays.
					e.Value = this.selectPartsInfos[e.RowIndex].NewGuids.Length;
					break;
				case COL_INDEX_MODEL_OLD:
					e.Value = this.selectPartsInfos[e.RowIndex].OldModel;
					break;
				case COL_INDEX_COUNT_OLD:
					e.Value = this.selectPartsInfos[e.RowIndex].OldGuids.Length;
					break;
				default:
					e.Value = null;
					break;
			}
		}

		private void DataGridView_CellToolTipTextNeeded(object sender, System.Windows.Forms.DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (this.selectPartsInfos == null || e.RowIndex < 0 || e.RowIndex >= this.selectPartsInfos.Length)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				// The select and count columns get no tooltip.
				case COL_INDEX_SELECT:
					break;
				case COL_INDEX_NORLETIA_FLOOR:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].NorleTiaFloor;
					break;
				case COL_INDEX_NORLETIA_ROOM_NAME:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].NorleTiaRoomName;
					break;
				case COL_INDEX_NORLETIA_ROOM_SYMBOL:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].NorleTiaRoomSymbol;
					break;
				case COL_INDEX_FLOOR:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].Floor;
					break;
				case COL_INDEX_ROOM:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].Room;
					break;
				case COL_INDEX_MODEL_NEW:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].NewModel;
					// The model tooltip adds whether parts were not found, are maker parts or are
					// user parts, then a second line marking the unit as outdoor or indoor.
					if (!this.selectPartsInfos[e.RowIndex].ExistsParts)
					{
						e.ToolTipText += " " + "(部材が見つかりません)";
					}
					else if (this.selectPartsInfos[e.RowIndex].IsMakerParts)
					{
						e.ToolTipText += " " + "(メーカー提供部材)";
					}
					else
					{
						e.ToolTipText += " " + "(ユーザー部材)";
					}
					if (this.selectPartsInfos[e.RowIndex].IsOutdoorUnit)
					{
						e.ToolTipText += "\n" + "[室外機]";
					}
					else
					{
						e.ToolTipText += "\n" + "[室内機]";
					}
					break;
				case COL_INDEX_COUNT_NEW:
					break;
				case COL_INDEX_MODEL_OLD:
					e.ToolTipText = this.selectPartsInfos[e.RowIndex].OldModel;
					break;
				case COL_INDEX_COUNT_OLD:
					break;
			}
		}

		private void DataGridView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			if (this.selectPartsInfos == null || e.RowIndex < 0 || e.RowIndex >= this.selectPartsInfos.Length)
			{
				return;
			}

			// For rows without parts, normal painting is suppressed and a disabled, unchecked box
			// is drawn over the background so the row cannot look selectable.
			if (e.ColumnIndex == COL_INDEX_SELECT && !selectPartsInfos[e.RowIndex].ExistsParts)
			{
				e.Handled = true;
				e.PaintBackground(e.ClipBounds, ((DataGridViewElementStates)e.State).HasFlag(DataGridViewElementStates.Selected));
				var rt = e.CellBounds;
				ValleLia.Forms.ControlPaint.DrawCheckBox(e.Graphics, rt, CheckState.Unchecked, ValleLia.Forms.ButtonState.Disabled);
			}
		}


		/// <summary>
		///セルの値をフォーマットします
		/// </summary>
		private void DataGridView_CellFormatting(object sender, System.Windows.Forms.DataGridViewCellFormattingEventArgs e)
		{
			if (this.selectPartsInfos == null || e.RowIndex < 0 || e.RowIndex >= this.selectPartsInfos.Length)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_FLOOR:
				case COL_INDEX_ROOM:
					// Floor and room cells are both shown red on pink when that floor and room
					// pair is not a known room.
					if (!ExistsRoom(this.selectPartsInfos[e.RowIndex].Floor, this.selectPartsInfos[e.RowIndex].Room))
					{
						e.CellStyle.ForeColor = Color.Red;
						e.CellStyle.SelectionForeColor = Color.Red;
						e.CellStyle.BackColor = Color.LightPink;
					}
					break;
				case COL_INDEX_MODEL_NEW:
					// Red marks a model whose parts are missing; otherwise blue marks a new model
					// that differs from the old one.
					if (!this.selectPartsInfos[e.RowIndex].ExistsParts)
					{
						e.CellStyle.ForeColor = Color.Red;
						e.CellStyle.SelectionForeColor = Color.Red;
						e.CellStyle.BackColor = Color.LightPink;
					}
					else if (this.selectPartsInfos[e.RowIndex].NewModel != this.selectPartsInfos[e.RowIndex].OldModel)
					{
						e.CellStyle.ForeColor = Color.Blue;
						e.CellStyle.SelectionForeColor = Color.LightSkyBlue;
						e.CellStyle.BackColor = Color.LightSkyBlue;
					}
					break;
				case COL_INDEX_COUNT_NEW:
					// Blue marks a changed count, for example 3 new GUIDs against 2 old ones.
					if (this.selectPartsInfos[e.RowIndex].NewGuids.Length != this.selectPartsInfos[e.RowIndex].OldGuids.Length)
					{
						e.CellStyle.ForeColor = Color.Blue;
						e.CellStyle.SelectionForeColor = Color.LightSkyBlue;
						e.CellStyle.BackColor = Color.LightSkyBlue;
					}
					break;
			}
		}

		/// <summary>
		/// セルの値を設定します。
		/// </summary>
		private void DataGridView_CellValuePushed(object sender, System.Windows.Forms.DataGridViewCellValueEventArgs e)
		{
			if (this.selectPartsInfos == null)
			{
				return;
			}
			if (e.RowIndex < 0 || this.selectPartsInfos.Length <= e.RowIndex)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_SELECT:
					// A tick is stored only when parts exist and the pushed value is a true bool;
					// for example, clicking a row without parts leaves it false.
					this.selectRows[e.RowIndex] = this.selectPartsInfos[e.RowIndex].ExistsParts && e.Value is bool && (bool)e.Value;
					UpdateButtonEnable();
					break;
				case COL_INDEX_FLOOR:
					// Stores the pushed string without rechecking, so OK is not updated here.
					this.selectPartsInfos[e.RowIndex].Floor = (String)e.Value;
					break;
				case COL_INDEX_ROOM:
					this.selectPartsInfos[e.RowIndex].Room = (String)e.Value;
					break;
			}
		}

		/// <summary>
		/// カレントセルの値が変更された場合のイベントハンドラ
		/// </summary>
		private void DataGridView_CurrentCellDirtyStateChanged(object sender, System.EventArgs e)
		{
			if (this.selectPartsInfos == null)
			{
				return;
			}

			if (this.dataGridView.CurrentCellAddress.Y >= 0 &&
				this.dataGridView.CurrentCellAddress.Y < this.selectPartsInfos.Length)
			{
				// Commits the checkbox edit at once so CellValuePushed and the OK update run on
				// the click rather than when the cell loses focus.
				this.dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}
		#endregion

		#region ボタン　イベント
		/// <summary>
		/// 全選択ボタンが押された場合のイベントハンドラ
		/// </summary>
		private void AllSelectButton_ButtonClick(object sender, System.EventArgs e)
		{
			if (this.selectPartsInfos != null)
			{
				for (int i = 0; i < this.selectPartsInfos.Length; i++)
				{
					// Select-all ticks only rows whose parts exist, the same rule CellValuePushed
					// applies.
					this.selectRows[i] = this.selectPartsInfos[i].ExistsParts;
				}
				if (this.dataGridView.CurrentCellAddress.X == COL_INDEX_SELECT && this.dataGridView.IsCurrentCellInEditMode)
				{
					// A checkbox cell in edit mode keeps its own value, so RefreshEdit reloads it
					// from selectRows before the column repaints.
					this.dataGridView.RefreshEdit();
				}
				this.dataGridView.InvalidateColumn(COL_INDEX_SELECT);
				UpdateButtonEnable();
			}
		}

		/// <summary>
		/// 全選択解除ボタンが押された場合のイベントハンドラ
		/// </summary>
		private void AllDeselectButton_ButtonClick(object sender, System.EventArgs e)
		{
			if (this.selectPartsInfos != null)
			{
				for (int i = 0; i < this.selectRows.Length; i++)
				{
					// Deselect-all clears every tick regardless of parts, which leaves OK
					// disabled.
					this.selectRows[i] = false;
				}
				if (this.dataGridView.CurrentCellAddress.X == COL_INDEX_SELECT && this.dataGridView.IsCurrentCellInEditMode)
				{
					this.dataGridView.RefreshEdit();
				}
				this.dataGridView.InvalidateColumn(COL_INDEX_SELECT);
				UpdateButtonEnable();
			}
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// When disposing, components is released first, and finally makes sure the base
			// dispose still runs if that throws; otherwise only the base is called.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
	}
}
