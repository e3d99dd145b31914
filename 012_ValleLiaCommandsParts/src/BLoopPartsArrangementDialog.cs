/*
 * Shows arrangement records in a virtual-mode grid. In it the user ticks rows to keep, picks each
 * row's floor and room from drop-down lists, sorts by clicking column headers and sets four option
 * check boxes. The caller builds the dialog with floor and zone settings, which fill the drop-down
 * lists. It must then call SetRoomEntities before SetPartsArrangementData, because validation
 * reads the room entities. Row data sits in two parallel arrays, partsArrangementDataArray and
 * selectRows, which every sort rebuilds together and every grid event reads by row index. OK is
 * enabled only while at least one row is ticked and every ticked row's floor and room pair is
 * found among the room entities. Options load from application parameters and are written back
 * only on OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities.General;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using ZoneSetting = ValleLia.Tools.ZoneSetting;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// BLoop配置部材一覧のダイアログ。
	/// </summary>
	public partial class BLoopPartsArrangementDialog : Form
	{
		#region 定義
		/// <summary>
		/// パラメータのキー。
		/// </summary>
		public const string ParameterKey = "Cmd.Parts.BLoopPartsArrangementDialog";
		#endregion

		#region インスタンス変数
		private Button cancelButton;
		/// <summary>
		/// okButton carries DialogResult.OK, which FormClosing checks before saving options; its
		/// Enabled value is set only by UpdateButtonEnable.
		/// </summary>
		private Button okButton;

		/// <summary>
		/// Wired by the designer to AllDeselectButton_ButtonClick and AllSelectButton_ButtonClick,
		/// which rewrite every entry of selectRows.
		/// </summary>
		private FlatButton allDeselectButton;
		private FlatButton allSelectButton;

		/// <summary>
		/// Runs in virtual mode, so it holds no cell values of its own: every value is asked for
		/// through CellValueNeeded, and ticks come back through CellValuePushed.
		/// </summary>
		private ValleLia.Forms.Controls.DataGridView dataGridView;

		/// <summary>
		/// Shows the sum of Count over all loaded rows; it is set once when data is loaded and does
		/// not change when ticks change.
		/// </summary>
		private Label totalCountLabel;
		/// <summary>
		/// Holds the four option boxes; CheckBoxRoadBLOOP_CheckedChanged walks its Controls to
		/// enable or disable all but the road box.
		/// </summary>
		private GroupBox groupBoxBLOOP;
		/// <summary>
		/// The road box gates the other group controls; all four Checked values go out through
		/// GetCheckBoxState and are saved under separate parameter keys.
		/// </summary>
		private CheckBox checkBoxRoadBLOOP;
		private CheckBox checkBoxOverwriteBLOOP;
		private CheckBox checkBoxReplaceBLOOP;
		private CheckBox checkBoxAddSuffixBLOOP;

		/// <summary>
		/// ダイアログ用コンポーネント。
		/// </summary>
		private System.ComponentModel.Container components;

		#region データグリッドビュー列定義 
		/// <summary>
		/// 選択列インデックス。
		/// </summary>
		private const int COL_INDEX_SELECT = (int)0;

		/// <summary>
		/// 種別列インデックス。
		/// </summary>
		private const int COL_INDEX_KIND = (int)1;

		/// <summary>
		/// フロア列インデックス。
		/// </summary>
		private const int COL_INDEX_FLOOR = (int)2;

		/// <summary>
		/// 部屋列インデックス。
		/// </summary>
		private const int COL_INDEX_ROOM = (int)3;

		/// <summary>
		/// 機器番号列インデックス。
		/// </summary>
		private const int COL_INDEX_PARTS_CODE = (int)4;

		/// <summary>
		/// 系統列インデックス。
		/// </summary>
		private const int COL_INDEX_SYSTEM_NAME = (int)5;

		/// <summary>
		/// 型番列インデックス。
		/// </summary>
		private const int COL_INDEX_MODEL = (int)6;

		/// <summary>
		/// 配置部材タブ列インデックス。
		/// </summary>
		private const int COL_INDEX_TREE_TAB = (int)7;

		/// <summary>
		/// 配置部材リスト列インデックス。
		/// </summary>
		private const int COL_INDEX_TREE_LIST = (int)8;

		/// <summary>
		/// 配置部材名称列インデックス。
		/// </summary>
		private const int COL_INDEX_PARTS_NAME = (int)9;

		/// <summary>
		/// 台数列インデックス。
		/// </summary>
		private const int COL_INDEX_COUNT = (int)10;
		#endregion

		/// <summary>
		/// フロア名一覧。
		/// </summary>
		private List<string> floors;

		/// <summary>
		/// 部屋名一覧。
		/// </summary>
		private List<string> rooms;

		/// <summary>
		/// フロアごとの部屋名一覧。
		/// </summary>
		private Dictionary<string, HashSet<string>> roomsByFloor;

		/// <summary>
		/// 配置部材情報配列。
		/// </summary>
		private BLoopPartsArrangement.PartsArrangementData[] partsArrangementDataArray;

		/// <summary>
		/// 選択行フラグ。
		/// </summary>
		private bool[] selectRows;
		#endregion

		#region クラス
		/// <summary>
		/// ソート用データクラス。
		/// </summary>
		private class SortData
		{
			/// <summary>
			/// データ。
			/// </summary>
			public BLoopPartsArrangement.PartsArrangementData Data;

			/// <summary>
			/// 選択フラグ。
			/// </summary>
			public bool Select;

			/// <summary>
			/// インデックス。
			/// </summary>
			public int Index;

			/// <summary>
			/// コンストラクタ。
			/// </summary>
			public SortData()
			{
			}
		}

		/// <summary>
		/// ソート用データ比較器クラス。
		/// </summary>
		private class SortDataComparer : IComparer<SortData>
		{
			/// <summary>
			/// 比較メソッド。
			/// </summary>
			private Comparison<BLoopPartsArrangement.PartsArrangementData> comparison;

			/// <summary>
			/// コンストラクタ。
			/// </summary>
			/// <param name="comparison">比較メソッド。</param>
			public SortDataComparer(Comparison<BLoopPartsArrangement.PartsArrangementData> comparison)
			{
				this.comparison = comparison;
			}
			#region IComparer<SortData> メンバー

			/// <summary>
			/// ソート用データ比較処理。
			/// </summary>
			/// <param name="x">比較対象データX。</param>
			/// <param name="y">比較対象データY。</param>
			/// <returns>比較結果。</returns>
			public int Compare(SortData x, SortData y)
			{
				int result = this.comparison(x.Data, y.Data);
				if (result != 0)
				{
					return result;
				}
				// Ties on the data comparison fall back to original position, so equal rows keep
				// their order; e.g. Index 3 and Index 7 with equal data give 3 - 7 = -4, keeping 3
				// first.
				return x.Index - y.Index;
			}

			#endregion
		}
		#endregion


		#region コンストラクタ/デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BLoopPartsArrangementDialog(FloorHeightSetting floorHeightSetting, ZoneSetting zoneSetting)
		{
			// If any step throws, the half-built form is disposed before the exception is rethrown
			// to the caller.
			try
			{
				// デザイナ サポートに必要
				InitializeComponent();
				this.InitializeDataGridView();

				// The designer leaves the form borderless at its laid-out size; taking that size
				// as the minimum and then allowing resizing lets the user enlarge the dialog but
				// never shrink it below the design.
				this.MinimumSize = this.Size;
				this.FormBorderStyle = FormBorderStyle.Sizable;

				this.AcquireParameters();
				// Setting Checked to the value it already has raises no CheckedChanged, so both
				// handlers are run by hand to apply the enable rules to the loaded states.
				this.CheckBoxRoadBLOOP_CheckedChanged(this, EventArgs.Empty);
				this.CheckBoxReplaceBLOOP_CheckedChanged(this, EventArgs.Empty);

				// These fill the drop-down lists and the sort ranks only; validation and red
				// marking use roomsByFloor, which SetRoomEntities builds.
				this.SetFloors(floorHeightSetting);
				this.SetRooms(zoneSetting);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		#endregion


		#region メソッド
		/// <summary>
		/// 部屋エンティティ一覧を設定する。
		/// </summary>
		/// <param name="rooms">部屋エンティティ一覧。</param>
		public void SetRoomEntities(IEnumerable<Zone> rooms)
		{
			// Rebuilt from scratch on each call. Zones that are not rooms are skipped, and a name
			// repeated on one floor is stored once because the set ignores duplicates.
			this.roomsByFloor = new Dictionary<string, HashSet<string>>();
			foreach (Zone zone in rooms)
			{
				if (!zone.IsRoom)
				{
					continue;
				}

				// Groups by the zone's base floor; e.g. rooms A and B on 2F and C on 3F give {2F:
				// {A, B}, 3F: {C}}.
				string floor = zone.BaseFloor;
				HashSet<string> names = null;
				if (!this.roomsByFloor.TryGetValue(floor, out names))
				{
					names = new HashSet<string>();
					this.roomsByFloor.Add(floor, names);
				}
				names.Add(zone.ZoneName);
			}
		}

		/// <summary>
		/// 配置部材情報配列を設定する。
		/// </summary>
		/// <param name="dataArray">配置部材情報配列。</param>
		public void SetPartsArrangementData(BLoopPartsArrangement.PartsArrangementData[] dataArray)
		{
			// Both arrays are sized from the input and filled index for index, keeping the
			// parallel-array rule that Sort and every handler rely on.
			this.partsArrangementDataArray = new BLoopPartsArrangement.PartsArrangementData[dataArray.Length];
			this.selectRows = new Boolean[dataArray.Length];
			int total = 0;
			for (int i = 0; i < dataArray.Length; i++)
			{
				this.partsArrangementDataArray[i] = dataArray[i].Clone();
				// Each row starts ticked. The total sums Count over every row, ticked or not; e.g.
				// counts 2, 3 and 5 show 合計 10 台.
				this.selectRows[i] = true;

				total += dataArray[i].Count;
			}

			// The initial order uses the full multi-key Compare ascending, so the rows are already
			// in order when the grid first asks for values.
			this.Sort(this.Compare, true);

			// In virtual mode RowCount is the only link between the arrays and the grid's rows, so
			// it must equal the array length.
			this.dataGridView.RowCount = this.partsArrangementDataArray.Length;
			this.totalCountLabel.Text = String.Format("合計 {0:d} 台", total);
			// Validation reads roomsByFloor, so SetRoomEntities must already have run before this
			// call.
			this.UpdateButtonEnable();
		}

		/// <summary>
		/// 入力された配置部材情報配列を取得する。
		/// </summary>
		/// <returns>配置部材情報配列。</returns>
		public BLoopPartsArrangement.PartsArrangementData[] GetPartsArrangementData()
		{
			// Collects only ticked rows, in the current displayed order, each passed through
			// Clone(); if no row is ticked the result is an empty array.
			List<BLoopPartsArrangement.PartsArrangementData> list = new List<BLoopPartsArrangement.PartsArrangementData>();
			for (int i = 0; i < this.partsArrangementDataArray.Length; i++)
			{
				if (this.selectRows[i])
				{
					list.Add(this.partsArrangementDataArray[i].Clone());
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// チェックボックスの状態を取得する。
		/// </summary>
		/// <returns>チェックボックスの状態</returns>
		public BLoopPartsArrangement.checkBoxState GetCheckBoxState()
		{
			// Reads each Checked value as it stands, including boxes that are currently disabled
			// by the road box or the replace rule.
			BLoopPartsArrangement.checkBoxState state = new BLoopPartsArrangement.checkBoxState();
			state.Road = this.checkBoxRoadBLOOP.Checked;
			state.Replace = this.checkBoxReplaceBLOOP.Checked;
			state.Overwrite = this.checkBoxOverwriteBLOOP.Checked;
			state.AddSuffix = this.checkBoxAddSuffixBLOOP.Checked;
			return state;
		}

		/// <summary>
		/// パラメータを読み込む。
		/// </summary>
		public void AcquireParameters()
		{
			// Each key is ParameterKey with a suffix appended directly. The second argument is the
			// default when nothing is stored, so a first run starts with road, overwrite and
			// suffix on and replace off.
			this.checkBoxRoadBLOOP.Checked = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "RoadBLOOP", true);
			this.checkBoxReplaceBLOOP.Checked = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "ReplaceBLOOP", false);
			this.checkBoxOverwriteBLOOP.Checked = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "OverwriteBLOOP", true);
			this.checkBoxAddSuffixBLOOP.Checked = ValleLia.Application.Parameters.GetBoolean(ParameterKey + "AddSuffixBLOOP",true);
		}

		/// <summary>
		/// パラメータを書き込む。
		/// </summary>
		public void UpdateParameters()
		{
			// Writes under exactly the keys AcquireParameters reads; changing a suffix in one
			// place but not the other would make the saved value unreachable.
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "RoadBLOOP", this.checkBoxRoadBLOOP.Checked);
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "ReplaceBLOOP", this.checkBoxReplaceBLOOP.Checked);
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "OverwriteBLOOP", this.checkBoxOverwriteBLOOP.Checked);
			ValleLia.Application.Parameters.set_Boolean(ParameterKey + "AddSuffixBLOOP", this.checkBoxAddSuffixBLOOP.Checked);
		}

		/// <summary>
		/// データグリッドビューを初期化する。
		/// </summary>
		private void InitializeDataGridView()
		{
			this.dataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;

			// Columns are added in the order of the COL_INDEX constants, which every handler uses
			// as positions; adding or reordering a column means changing those constants too.
			DataGridViewCheckBoxColumn columnSelect = new DataGridViewCheckBoxColumn();
			columnSelect.Name = "CheckBox";
			columnSelect.HeaderText = "";
			// A fixed 22-pixel width scaled to the display DPI, unlike the other columns, which
			// share the remaining width by FillWeight.
			columnSelect.Width = ValleLia.Application.DpiHelper.ToDevice(22);
			this.dataGridView.Columns.Add(columnSelect);

			DataGridViewTextBoxColumn columnKind = new DataGridViewTextBoxColumn();
			columnKind.Name = "Kind";
			columnKind.HeaderText = "種別";
			columnKind.FillWeight = 50;
			columnKind.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			// Programmatic sort mode lets a header click reach ColumnHeaderMouseClick and show a
			// glyph, while the reordering itself is done by Sort on the arrays.
			columnKind.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnKind.ReadOnly = true;
			this.dataGridView.Columns.Add(columnKind);

			// Floor and room use the custom column with a drop-down button. The cells stay
			// read-only and change only through DropDownFloor and DropDownRoom and their selection
			// handlers.
			DataGridViewCustomTextColumn columnFloor = new DataGridViewCustomTextColumn();
			columnFloor.Name = "Floor";
			columnFloor.HeaderText = "フロア";
			columnFloor.FillWeight = 100;
			columnFloor.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnFloor.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnFloor.ReadOnly = true;
			columnFloor.ShowDropDownButton = true;
			columnFloor.DropDownButtonClicked += new DataGridViewCellEventHandler(this.DropDownFloor);
			this.dataGridView.Columns.Add(columnFloor);

			DataGridViewCustomTextColumn columnRoom = new DataGridViewCustomTextColumn();
			columnRoom.Name = "Room";
			columnRoom.HeaderText = "部屋";
			columnRoom.FillWeight = 100;
			columnRoom.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnRoom.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnRoom.ReadOnly = true;
			columnRoom.ShowDropDownButton = true;
			columnRoom.DropDownButtonClicked += new DataGridViewCellEventHandler(this.DropDownRoom);
			this.dataGridView.Columns.Add(columnRoom);

			DataGridViewTextBoxColumn columnPartsCode = new DataGridViewTextBoxColumn();
			columnPartsCode.Name = "PartsCode";
			columnPartsCode.HeaderText = "機器番号";
			columnPartsCode.FillWeight = 100;
			columnPartsCode.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnPartsCode.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnPartsCode.ReadOnly = true;
			this.dataGridView.Columns.Add(columnPartsCode);

			DataGridViewTextBoxColumn columnSystemName = new DataGridViewTextBoxColumn();
			columnSystemName.Name = "SystemName";
			columnSystemName.HeaderText = "系統";
			columnSystemName.FillWeight = 100;
			columnSystemName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnSystemName.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnSystemName.ReadOnly = true;
			this.dataGridView.Columns.Add(columnSystemName);

			DataGridViewTextBoxColumn columnModel = new DataGridViewTextBoxColumn();
			columnModel.Name = "Model";
			columnModel.HeaderText = "型番";
			columnModel.FillWeight = 100;
			columnModel.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnModel.SortMode = DataGridViewColumnSortMode.Programmatic;
			columnModel.ReadOnly = true;
			this.dataGridView.Columns.Add(columnModel);

			// The tree, name and count columns keep the default sort mode, and the header click
			// handler ignores them.
			DataGridViewTextBoxColumn columnTreeTab = new DataGridViewTextBoxColumn();
			columnTreeTab.Name = "TreeTab";
			columnTreeTab.HeaderText = "配置部材タブ";
			columnTreeTab.FillWeight = 100;
			columnTreeTab.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnTreeTab.ReadOnly = true;
			this.dataGridView.Columns.Add(columnTreeTab);

			DataGridViewTextBoxColumn columnTreeList = new DataGridViewTextBoxColumn();
			columnTreeList.Name = "TreeList";
			columnTreeList.HeaderText = "配置部材リスト";
			columnTreeList.FillWeight = 100;
			columnTreeList.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnTreeList.ReadOnly = true;
			this.dataGridView.Columns.Add(columnTreeList);

			DataGridViewTextBoxColumn columnPartsName = new DataGridViewTextBoxColumn();
			columnPartsName.Name = "PartsName";
			columnPartsName.HeaderText = "配置部材名称";
			columnPartsName.FillWeight = 100;
			columnPartsName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnPartsName.ReadOnly = true;
			this.dataGridView.Columns.Add(columnPartsName);

			DataGridViewTextBoxColumn columnCount = new DataGridViewTextBoxColumn();
			columnCount.Name = "Count";
			columnCount.HeaderText = "台数";
			columnCount.FillWeight = 80;
			columnCount.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			columnCount.ReadOnly = true;
			this.dataGridView.Columns.Add(columnCount);

			// Marks the check box column as a NotSelectColumns entry; clicks there arrive through
			// NotSelectColumnCellClick and are handled by ToggleStateAt.
			this.dataGridView.NotSelectColumns = new int[] { COL_INDEX_SELECT };
		}

		/// <summary>
		/// フロア名一覧を設定する。
		/// </summary>
		/// <param name="floorHeightSetting">フロア高さ設定。</param>
		private void SetFloors(FloorHeightSetting floorHeightSetting)
		{
			// A null setting leaves the list empty. That gives an empty floor drop-down and makes
			// CompareFloor fall back to names for every row.
			this.floors = new List<string>();
			if (floorHeightSetting != null)
			{
				this.floors.AddRange(floorHeightSetting.GetNamesArray());
			}
		}

		/// <summary>
		/// 部屋名一覧を設定する。
		/// </summary>
		/// <param name="zoneSetting">ゾーン設定。</param>
		private void SetRooms(ZoneSetting zoneSetting)
		{
			// Only names from the room category are taken, in category order, which CompareRoom
			// later uses as the sort rank. A null setting or a missing category leaves the list
			// empty.
			this.rooms = new List<string>();
			if (zoneSetting != null)
			{
				ZoneCategory category = zoneSetting.GetRoomCategory();
				if (category == null)
				{
					return;
				}

				for (int i = 0; i < category.Count; ++i)
				{
					this.rooms.Add(category[i].Name);
				}
			}
		}

		/// <summary>
		/// フロア名 が存在するかを確認する。
		/// </summary>
		/// <param name="floor">フロア名。</param>
		/// <returns>判定結果(TRUE:存在する FALSE:存在しない)。</returns>
		private bool ExistsFloor(string floor)
		{
			// Used only by UpdateFloor to tell whether the old floor is unknown; the match is
			// exact, using List.Contains with default string equality.
			if (String.IsNullOrEmpty(floor))
			{
				return false;
			}

			return this.floors.Contains(floor);
		}

		/// <summary>
		/// 部屋名 が存在するかを確認する。
		/// </summary>
		/// <param name="floor">フロア名。</param>
		/// <param name="name">部屋名。</param>
		/// <returns>判定結果(TRUE:存在する FALSE:存在しない)。</returns>
		private bool ExistsRoom(string floor, string name)
		{
			// Checks the pair against roomsByFloor, not the rooms list. A name offered in the room
			// drop-down still fails if that floor has no room entity with that name.
			if (String.IsNullOrEmpty(floor))
			{
				return false;
			}

			if (String.IsNullOrEmpty(name))
			{
				return false;
			}

			HashSet<string> names = null;
			if (!this.roomsByFloor.TryGetValue(floor, out names))
			{
				return false;
			}

			return names.Contains(name);
		}

		/// <summary>
		/// 配置部材情報 が有効かを確認する。
		/// </summary>
		/// <returns>判定結果(TRUE:有効 FALSE:無効)。</returns>
		private bool ValidatePartsArrangementData()
		{
			// Stops at the first ticked row that has a missing floor, a missing room or a floor
			// and room pair not in roomsByFloor; unticked rows are never checked. E.g. rows valid
			// and ticked, empty floor and unticked, valid and ticked give count 2 and true; with
			// nothing ticked, count stays 0 and the result is false.
			int count = 0;

			for (int i = 0; i < this.partsArrangementDataArray.Length; ++i)
			{
				if (this.selectRows[i])
				{
					if (String.IsNullOrEmpty(this.partsArrangementDataArray[i].Floor))
					{
						return false;
					}

					if (String.IsNullOrEmpty(this.partsArrangementDataArray[i].Room))
					{
						return false;
					}

					if (!this.ExistsRoom(this.partsArrangementDataArray[i].Floor, this.partsArrangementDataArray[i].Room))
					{
						return false;
					}

					count++;
				}
			}

			return (0 < count);
		}

		/// <summary>
		/// 部材種別文字列を取得する。
		/// </summary>
		/// <param name="type">PartsType</param>
		/// <returns>文字列。</returns>
		private string GetPartsTypeString(BLoopPartsArrangement.PartsType type)
		{
			// Local and sharing variants share one label. Any other type value gives an empty
			// string, so the tooltip shows the name and an empty second line.
			switch (type)
			{
				case BLoopPartsArrangement.PartsType.MakerLocal:
				case BLoopPartsArrangement.PartsType.MakerSharing:
					return "(メーカー提供部材)";

				case BLoopPartsArrangement.PartsType.UserLocal:
				case BLoopPartsArrangement.PartsType.UserSharing:
					return "(ユーザー部材)";

				case BLoopPartsArrangement.PartsType.System:
					return "(システム部材)";
			}
			return "";
		}

		/// <summary>
		/// ボタンの有効状態を更新する。
		/// </summary>
		private void UpdateButtonEnable()
		{
			// Called after every change to ticks, floors or rooms, so OK always follows the
			// current validation result.
			this.okButton.Enabled = this.ValidatePartsArrangementData();
		}

		/// <summary>
		/// 比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int Compare(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			// Keys are tried in turn: kind, floor, room, parts code, system, model, then count.
			// The first nonzero result decides.
			int diffKind = this.CompareKind(x, y);
			if (diffKind != 0)
			{
				return diffKind;
			}

			int diffFloor = this.CompareFloor(x, y);
			if (diffFloor != 0)
			{
				return diffFloor;
			}

			int diffRoom = this.CompareRoom(x, y);
			if (diffRoom != 0)
			{
				return diffRoom;
			}

			int diffPartsCode = this.ComparePartsCode(x, y);
			if (diffPartsCode != 0)
			{
				return diffPartsCode;
			}

			int diffSystemName = this.CompareSystemName(x, y);
			if (diffSystemName != 0)
			{
				return diffSystemName;
			}

			int diffModel = this.CompareModel(x, y);
			if (diffModel != 0)
			{
				return diffModel;
			}

			// Larger counts come first: x with count 5 and y with count 2 give 2 - 5 = -3, so x
			// sorts ahead.
			return y.Count - x.Count;
		}

		/// <summary>
		/// 種別比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int CompareKind(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			// Orders by the enum's underlying values; the difference of the two values is cast to
			// int.
			return (int)(x.Kind - y.Kind);
		}

		/// <summary>
		/// フロア比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int CompareFloor(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			// Rows with a null or empty floor sort after rows that have one, whichever of x or y
			// it is.
			if (String.IsNullOrEmpty(x.Floor))
			{
				if (String.IsNullOrEmpty(y.Floor) == false)
				{
					return 1;
				}
			}
			else
			{
				if (String.IsNullOrEmpty(y.Floor))
				{
					return -1;
				}
			}

			// Floors found in the floor list sort before floors not found there.
			int indexX = this.floors.IndexOf(x.Floor);
			int indexY = this.floors.IndexOf(y.Floor);

			if (indexX < 0)
			{
				if (indexY >= 0)
				{
					return 1;
				}
			}
			else
			{
				if (indexY < 0)
				{
					return -1;
				}
			}

			// Between two listed floors, the later list position comes first. With floors 1F, 2F,
			// 3F at indices 0 to 2, x = 1F and y = 3F give 2 - 0 = 2, so 3F goes ahead. Rooms, by
			// contrast, follow list order.
			if (indexX != indexY)
			{
				return indexY - indexX;
			}

			// Reached when both floors are unlisted or are the same entry; the names decide, then
			// FloorID.
			int result = StringConvert.CompareDivideNumber(x.Floor, y.Floor);
			if (result != 0)
			{
				return result;
			}

			return x.FloorID - y.FloorID;
		}

		/// <summary>
		/// 部屋比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int CompareRoom(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			// Empty rooms sort last, and listed rooms come before unlisted ones, as for floors.
			if (String.IsNullOrEmpty(x.Room))
			{
				if (String.IsNullOrEmpty(y.Room) == false)
				{
					return 1;
				}
			}
			else
			{
				if (String.IsNullOrEmpty(y.Room))
				{
					return -1;
				}
			}

			int indexX = this.rooms.IndexOf(x.Room);
			int indexY = this.rooms.IndexOf(y.Room);

			if (indexX < 0)
			{
				if (indexY >= 0)
				{
					return 1;
				}
			}
			else
			{
				if (indexY < 0)
				{
					return -1;
				}
			}

			// Unlike floors, rooms follow the list order: indices 1 and 4 give 1 - 4 = -3, so the
			// earlier room comes first.
			if (indexX != indexY)
			{
				return indexX - indexY;
			}

			int result = StringConvert.CompareDivideNumber(x.Room, y.Room);
			if (result != 0)
			{
				return result;
			}

			return x.RoomID - y.RoomID;
		}

		/// <summary>
		/// 機器番号比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int ComparePartsCode(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			return StringConvert.CompareDivideNumber(x.PartsCode, y.PartsCode);
		}

		/// <summary>
		/// 系統比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int CompareSystemName(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			return StringConvert.CompareDivideNumber(x.SystemName, y.SystemName);
		}

		/// <summary>
		/// 型番比較処理。
		/// </summary>
		/// <param name="x">比較対象データX。</param>
		/// <param name="y">比較対象データY。</param>
		/// <returns>比較結果。</returns>
		private int CompareModel(BLoopPartsArrangement.PartsArrangementData x, BLoopPartsArrangement.PartsArrangementData y)
		{
			return StringConvert.CompareDivideNumber(x.Model, y.Model);
		}

		/// <summary>
		/// ソート処理。
		/// </summary>
		/// <param name="comparison">比較処理。</param>
		/// <param name="asc">昇順フラグ。</param>
		private void Sort(Comparison<BLoopPartsArrangement.PartsArrangementData> comparison, bool asc)
		{
			// Zip pairs each data row with its tick flag, so both move together and the arrays
			// stay parallel after sorting.
			IEnumerable<SortData> seq = Enumerable.Zip(this.partsArrangementDataArray, this.selectRows, CreateSortData);

			// Select's index overload stamps each pair with its current position, which ThenBy
			// uses as the tie-breaker.
			seq = seq.Select(CreateIndexedSortData);

			IOrderedEnumerable<SortData> order;
			if (asc)
			{
				order = seq.OrderBy(GetSortKey, Comparer<BLoopPartsArrangement.PartsArrangementData>.Create(comparison));
				order = order.ThenBy(GetSortIndex);
			}
			else
			{
				// Descending reverses both keys, so rows that compare equal also swap their
				// relative order: equal rows at positions 2 and 5 come out 5 then 2.
				order = seq.OrderByDescending(GetSortKey, Comparer<BLoopPartsArrangement.PartsArrangementData>.Create(comparison));
				order = order.ThenByDescending(GetSortIndex);
			}

			// The LINQ query is deferred and runs only in the loop below. Zip captured the old
			// array references when it was called, so replacing the fields here does not disturb
			// the source it reads.
			this.partsArrangementDataArray = new BLoopPartsArrangement.PartsArrangementData[this.partsArrangementDataArray.Length];
			this.selectRows = new Boolean[this.selectRows.Length];

			int index = 0;
			foreach (SortData sortData in order)
			{
				this.partsArrangementDataArray[index] = sortData.Data;
				this.selectRows[index] = sortData.Select;

				index++;
			}
		}

		/// <summary>
		/// ソート処理。
		/// </summary>
		/// <param name="index">データグリッドビューの列インデックス。</param>
		private void Sort(int index)
		{
			// The new direction is the opposite of the glyph now shown. Ascending becomes
			// descending, and None or Descending becomes ascending, so the first click on any
			// column sorts ascending.
			bool asc = this.dataGridView.Columns[index].HeaderCell.SortGlyphDirection == SortOrder.Ascending ? false : true;
			switch (index)
			{
				case COL_INDEX_KIND:
					this.Sort(this.CompareKind, asc);
					break;
				case COL_INDEX_FLOOR:
					this.Sort(this.CompareFloor, asc);
					break;
				case COL_INDEX_ROOM:
					this.Sort(this.CompareRoom, asc);
					break;
				case COL_INDEX_PARTS_CODE:
					this.Sort(this.ComparePartsCode, asc);
					break;
				case COL_INDEX_SYSTEM_NAME:
					this.Sort(this.CompareSystemName, asc);
					break;
				case COL_INDEX_MODEL:
					this.Sort(this.CompareModel, asc);
					break;
				// Columns without a comparison leave the data and the glyphs untouched.
				default:
					return;
			}

			// Clearing every glyph first leaves only the clicked column marked.
			for (int i = 0; i < this.dataGridView.ColumnCount; i++)
			{
				this.dataGridView.Columns[i].HeaderCell.SortGlyphDirection = SortOrder.None;
			}

			SortOrder nextOrder = asc == false ? SortOrder.Descending : SortOrder.Ascending;
			this.dataGridView.Columns[index].HeaderCell.SortGlyphDirection = nextOrder;
			// Invalidate makes the virtual grid ask again for all cell values from the reordered
			// arrays.
			this.dataGridView.Invalidate();
		}

		/// <summary>
		/// ソート用データを生成する。
		/// </summary>
		/// <param name="data">データ。</param>
		/// <param name="select">選択フラグ。</param>
		/// <returns>ソート用データ。</returns>
		private static SortData CreateSortData(BLoopPartsArrangement.PartsArrangementData data, bool select)
		{
			SortData sortData = new SortData();
			sortData.Data = data;
			sortData.Select = select;
			return sortData;
		}

		/// <summary>
		/// ソート用データにインデックスを設定する。
		/// </summary>
		/// <param name="sortData">ソート用データ。</param>
		/// <param name="index">インデックス。</param>
		/// <returns>ソート用データ。</returns>
		private static SortData CreateIndexedSortData(SortData sortData, int index)
		{
			if (sortData == null)
			{
				sortData = new SortData();
			}
			sortData.Index = index;
			return sortData;
		}

		/// <summary>
		/// ソート用データのKeyを取得する。
		/// </summary>
		/// <param name="sortData">ソート用データ。</param>
		/// <returns>ソート用データのKey。</returns>
		private static BLoopPartsArrangement.PartsArrangementData GetSortKey(SortData sortData)
		{
			return sortData.Data;
		}

		/// <summary>
		/// ソート用データのインデックスを取得する。
		/// </summary>
		/// <param name="sortData">ソート用データ。</param>
		/// <returns>ソート用データのインデックス。</returns>
		private static int GetSortIndex(SortData sortData)
		{
			return sortData.Index;
		}

		/// <summary>
		/// 状態をトグルする。
		/// </summary>
		/// <param name="index">行位置</param>
		private void ToggleStateAt(int index)
		{
			// The new state is the opposite of the clicked row's tick. If the clicked row is
			// highlighted, every highlighted row gets that state. E.g. with rows 1, 2 and 4
			// highlighted and row 2 ticked, clicking row 2 unticks all three. Clicking a row that
			// is not highlighted changes only that row.
			bool state = this.selectRows[index] == false;
			if (this.dataGridView.Rows.GetRowState(index).HasFlag(DataGridViewElementStates.Selected))
			{
				for (int i = 0; i < this.dataGridView.RowCount; i++)
				{
					if (this.dataGridView.Rows.GetRowState(i).HasFlag(DataGridViewElementStates.Selected))
					{
						this.selectRows[i] = state;
						this.dataGridView.InvalidateCell(COL_INDEX_SELECT, i);
					}
				}
			}
			else
			{
				this.selectRows[index] = state;
				this.dataGridView.InvalidateCell(COL_INDEX_SELECT, index);
			}

			// Update repaints the invalidated check cells at once; the OK state is then recomputed
			// from the new ticks.
			this.Update();
			this.UpdateButtonEnable();
		}

		/// <summary>
		/// フロア名 を更新する。
		/// </summary>
		/// <param name="index">行位置。</param>
		/// <param name="floor">フロア名。</param>
		private void UpdateFloor(int index, string floor)
		{
			// A bulk rename is offered only when the row's old floor is not in the floor list and
			// some other row has the same floor. The question is asked once, at the first such
			// row, and break ends the scan whatever the answer.
			string oldFloor = this.partsArrangementDataArray[index].Floor;
			if (!this.ExistsFloor(oldFloor))
			{
				for (int i = 0; i < this.partsArrangementDataArray.Length; ++i)
				{
					if (i != index && partsArrangementDataArray[i].Floor == oldFloor)
					{
						if (ValleLia.Application.MessageBox.ShowQuestionYesNo(String.Format("フロア名「{0}」をすべて「{1}」に変更しますか？", oldFloor, floor), this.Text) == DialogResult.Yes)
						{
							for (int j = 0; j < this.partsArrangementDataArray.Length; ++j)
							{
								// Renames every row with the old floor, the target row included;
								// the step below sets the target again anyway.
								if (this.partsArrangementDataArray[j].Floor == oldFloor)
								{
									this.partsArrangementDataArray[j].Floor = floor;
									dataGridView.InvalidateCell(COL_INDEX_FLOOR, j);
									dataGridView.InvalidateCell(COL_INDEX_ROOM, j);
								}
							}
						}
						break;
					}
				}
			}

			// The chosen row always gets the new floor, even if the bulk rename was declined. Its
			// room is kept, so a room that exists only on the old floor now shows red and blocks
			// OK.
			this.partsArrangementDataArray[index].Floor = floor;
			dataGridView.InvalidateCell(COL_INDEX_FLOOR, index);
			dataGridView.InvalidateCell(COL_INDEX_ROOM, index);
			this.UpdateButtonEnable();
		}

		/// <summary>
		/// 部屋名 を更新する。
		/// </summary>
		/// <param name="index">行位置。</param>
		/// <param name="room">部屋名。</param>
		private void UpdateRoom(int index, string room)
		{
			// Follows the same pattern as UpdateFloor, but the test and the bulk rename match both
			// the floor and the old room, so the same room name on another floor is left alone.
			string floor = this.partsArrangementDataArray[index].Floor;
			string oldRoom = this.partsArrangementDataArray[index].Room;
			if (!this.ExistsRoom(floor, oldRoom))
			{
				for (int i = 0; i < this.partsArrangementDataArray.Length; ++i)
				{
					if (i != index && partsArrangementDataArray[i].Floor == floor && partsArrangementDataArray[i].Room == oldRoom)
					{
						if (ValleLia.Application.MessageBox.ShowQuestionYesNo(String.Format("部屋名「{0}」をすべて「{1}」に変更しますか？", oldRoom, room), this.Text) == DialogResult.Yes)
						{
							for (int j = 0; j < this.partsArrangementDataArray.Length; ++j)
							{
								if (this.partsArrangementDataArray[j].Floor == floor && this.partsArrangementDataArray[j].Room == oldRoom)
								{
									this.partsArrangementDataArray[j].Room = room;
									dataGridView.InvalidateCell(COL_INDEX_FLOOR, j);
									dataGridView.InvalidateCell(COL_INDEX_ROOM, j);
								}
							}
						}
						break;
					}
				}
			}

			this.partsArrangementDataArray[index].Room = room;
			dataGridView.InvalidateCell(COL_INDEX_FLOOR, index);
			dataGridView.InvalidateCell(COL_INDEX_ROOM, index);
			this.UpdateButtonEnable();
		}

		/// <summary>
		/// フロアドロップダウンを表示する
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DropDownFloor(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				// The cell rectangle is relative to the grid. Offsetting it by the grid's location
				// converted to screen coordinates gives screen bounds for placing the drop-down
				// form at the cell.
				Rectangle displayRect = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Point offset = this.PointToScreen(this.dataGridView.Location);
				displayRect.Offset(offset);

				// A new list form is made on every button click; the chosen index comes back
				// through FloorSelected.
				var form = new DropDownFormListBox();
				form.SetDropDownItems(this.floors);
				form.CalcBounds(displayRect);
				form.Selected += new SelectedIndexEventHandler(this.FloorSelected);
				form.Show();
			}
		}

		/// <summary>
		/// 部屋ドロップダウンを表示する
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DropDownRoom(object sender, DataGridViewCellEventArgs e)
		{
			if (e.ColumnIndex >= 0 && e.RowIndex >= 0)
			{
				Rectangle displayRect = this.dataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);
				Point offset = this.PointToScreen(this.dataGridView.Location);
				displayRect.Offset(offset);

				var form = new DropDownFormListBox();
				// Offers every room name from the zone setting, not only the names that exist on
				// the row's floor.
				form.SetDropDownItems(this.rooms);
				form.CalcBounds(displayRect);
				form.Selected += new SelectedIndexEventHandler(this.RoomSelected);
				form.Show();
			}
		}

		/// <summary>
		/// フロアドロップダウン選択時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void FloorSelected(object sender, SelectedIndexEventArgs e)
		{
			// Indexes outside the floor list are ignored, as is a selection when the grid has no
			// current row.
			if (e.Index < 0)
			{
				return;
			}

			int floorTotal = this.floors.Count;
			if (e.Index >= floorTotal)
			{
				return;
			}

			if (this.dataGridView.CurrentCellAddress.Y < 0)
			{
				return;
			}

			// The row changed is the grid's current row at selection time, not a row carried by
			// the event.
			int index = this.dataGridView.CurrentCellAddress.Y;
			List<string> temp = this.floors;

			this.UpdateFloor(index, temp[e.Index]);
		}

		/// <summary>
		/// 部屋ドロップダウン選択時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void RoomSelected(object sender, SelectedIndexEventArgs e)
		{
			// Mirrors FloorSelected, bounding the index by the rooms list and editing the current
			// row.
			if (e.Index < 0)
			{
				return;
			}

			int roomTotal = this.rooms.Count;
			if (e.Index >= roomTotal)
			{
				return;
			}

			if (this.dataGridView.CurrentCellAddress.Y < 0)
			{
				return;
			}

			int index = this.dataGridView.CurrentCellAddress.Y;
			List<string> temp = this.rooms;

			this.UpdateRoom(index, temp[e.Index]);
		}

		/// <summary>
		/// データグリッド値要求イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			// Virtual mode calls this for each cell it shows. It can run before any data is set or
			// for rows past the array, and the guards return without a value in those cases.
			if (this.partsArrangementDataArray == null)
			{
				return;
			}

			if (e.RowIndex < 0)
			{
				return;
			}

			int total = this.partsArrangementDataArray.Length;
			if (e.RowIndex >= total)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_SELECT:
					{
						// The check column reads selectRows, so ticks survive sorting only because
						// Sort moves them with the data.
						var value = this.selectRows[e.RowIndex];
						e.Value = value;
					}
					break;
				case COL_INDEX_KIND:
					{
						string str;
						// Any kind other than AirConditioner is shown as 換気.
						if (this.partsArrangementDataArray[e.RowIndex].Kind == BLoopPartsArrangement.ArrangementKind.AirConditioner)
						{
							str = "空調";
						}
						else
						{
							str = "換気";
						}
						e.Value = str;
					}
					break;

				case COL_INDEX_FLOOR:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Floor;
						e.Value = value;
					}
					break;

				case COL_INDEX_ROOM:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Room;
						e.Value = value;
					}
					break;

				case COL_INDEX_PARTS_CODE:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].PartsCode;
						e.Value = value;
					}
					break;

				case COL_INDEX_SYSTEM_NAME:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].SystemName;
						e.Value = value;
					}
					break;

				case COL_INDEX_MODEL:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Model;
						e.Value = value;
					}
					break;

				case COL_INDEX_TREE_TAB:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].TreeTabName;
						e.Value = value;
					}
					break;

				case COL_INDEX_TREE_LIST:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].TreeListName;
						e.Value = value;
					}
					break;

				case COL_INDEX_PARTS_NAME:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].PartsName;
						e.Value = value;
					}
					break;
				case COL_INDEX_COUNT:
					{
						var value = this.partsArrangementDataArray[e.RowIndex];
						e.Value = value.Count;
					}
					break;

				default:
					e.Value = null;
					break;
			}
		}

		/// <summary>
		/// データグリッド値確定イベント: a ticked or cleared placing box is kept for its row (the
		/// grid is virtual; the other columns are read-only), and the OK button follows.
		/// </summary>
		private void DataGridView_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
		{
			if (this.partsArrangementDataArray == null || e.RowIndex < 0 || e.RowIndex >= this.partsArrangementDataArray.Length)
			{
				return;
			}
			// Only a bool pushed for the check column is stored; any other column or value type is
			// ignored.
			if (e.ColumnIndex == COL_INDEX_SELECT && e.Value is bool)
			{
				this.selectRows[e.RowIndex] = (bool)e.Value;
				this.UpdateButtonEnable();
			}
		}

		/// <summary>
		/// データグリッドツールチップ要求イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (this.partsArrangementDataArray == null)
			{
				return;
			}

			if (e.RowIndex < 0)
			{
				return;
			}

			int total = this.partsArrangementDataArray.Length;
			if (e.RowIndex >= total)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_KIND:
					{
						string str;
						if (this.partsArrangementDataArray[e.RowIndex].Kind == BLoopPartsArrangement.ArrangementKind.AirConditioner)
						{
							str = "空調";
						}
						else
						{
							str = "換気";
						}
						e.ToolTipText = str;
					}
					break;

				case COL_INDEX_FLOOR:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Floor;
						e.ToolTipText = value;
					}
					break;

				case COL_INDEX_ROOM:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Room;
						e.ToolTipText = value;
					}
					break;

				case COL_INDEX_PARTS_CODE:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].PartsCode;
						e.ToolTipText = value;
					}
					break;

				case COL_INDEX_SYSTEM_NAME:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].SystemName;
						e.ToolTipText = value;
					}
					break;

				case COL_INDEX_MODEL:
					{
						var value = this.partsArrangementDataArray[e.RowIndex].Model;
						e.ToolTipText = value;
					}
					break;

				case COL_INDEX_TREE_TAB:
					{
						// For the tree and name columns, the tip adds a second line with the parts
						// type label; a null name leaves no tip.
						if (this.partsArrangementDataArray[e.RowIndex].TreeTabName != null)
						{
							var type = this.partsArrangementDataArray[e.RowIndex].SearchPartsData.Type;
							e.ToolTipText = this.partsArrangementDataArray[e.RowIndex].TreeTabName + "\r\n" + this.GetPartsTypeString(type);
						}
					}
					break;

				case COL_INDEX_TREE_LIST:
					{
						if (this.partsArrangementDataArray[e.RowIndex].TreeListName != null)
						{
							var type = this.partsArrangementDataArray[e.RowIndex].SearchPartsData.Type;
							e.ToolTipText = this.partsArrangementDataArray[e.RowIndex].TreeListName + "\r\n" + this.GetPartsTypeString(type);
						}
					}
					break;

				case COL_INDEX_PARTS_NAME:
					{
						if (this.partsArrangementDataArray[e.RowIndex].PartsName != null)
						{
							var type = this.partsArrangementDataArray[e.RowIndex].SearchPartsData.Type;
							e.ToolTipText = this.partsArrangementDataArray[e.RowIndex].PartsName + "\r\n" + this.GetPartsTypeString(type);
						}
					}
					break;
			}
		}

		/// <summary>
		/// データグリッド書式設定要求イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (this.partsArrangementDataArray == null)
			{
				return;
			}

			if (e.RowIndex < 0)
			{
				return;
			}

			int total = this.partsArrangementDataArray.Length;
			if (e.RowIndex >= total)
			{
				return;
			}

			switch (e.ColumnIndex)
			{
				case COL_INDEX_FLOOR:
				case COL_INDEX_ROOM:
					{
						// Both floor and room cells turn red on pink when the floor and room pair
						// is not in roomsByFloor, empty values included. This marks exactly the
						// pairs validation would reject, whether the row is ticked or not.
						var room = this.partsArrangementDataArray[e.RowIndex];
						var floor = this.partsArrangementDataArray[e.RowIndex].Floor;
						if (!this.ExistsRoom(floor, room.Room))
						{
							e.CellStyle.ForeColor = Color.Red;
							e.CellStyle.SelectionForeColor = Color.Red;
							e.CellStyle.BackColor = Color.LightPink;
						}
					}
					break;

				case COL_INDEX_TREE_TAB:
				case COL_INDEX_TREE_LIST:
				case COL_INDEX_PARTS_NAME:
				// Rows whose parts are of the System type show their tree and name text in blue.
				if (this.partsArrangementDataArray[e.RowIndex].SearchPartsData.Type == BLoopPartsArrangement.PartsType.System)
				{
					e.CellStyle.ForeColor = Color.Blue;
				}
				break;
			}
		}

		/// <summary>
		/// データグリッド値変更後イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			if (this.partsArrangementDataArray == null)
			{
				return;
			}

			if (this.dataGridView.CurrentCellAddress.Y < 0)
			{
				return;
			}

			if (this.dataGridView.CurrentCellAddress.Y >= this.partsArrangementDataArray.Length)
			{
				return;
			}

			// Committing as soon as the current cell turns dirty sends a check box click through
			// CellValuePushed straight away, so the tick and the OK state update without leaving
			// the cell.
			this.dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
		}

		/// <summary>
		/// 列ヘッダー押下時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			// Only the six columns with a comparison sort; clicks on the check, tree, name and
			// count headers do nothing.
			switch (e.ColumnIndex)
			{
				case COL_INDEX_KIND:
				case COL_INDEX_FLOOR:
				case COL_INDEX_ROOM:
				case COL_INDEX_PARTS_CODE:
				case COL_INDEX_SYSTEM_NAME:
				case COL_INDEX_MODEL:
					this.Sort(e.ColumnIndex);
					break;
			}
		}

		/// <summary>
		/// データグリッド選択行可能列セル押下時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (this.partsArrangementDataArray == null)
			{
				return;
			}

			if (e.RowIndex < 0)
			{
				return;
			}

			int total = this.partsArrangementDataArray.Length;
			if (e.RowIndex >= total)
			{
				return;
			}

			// Only the check column reacts to these clicks.
			switch (e.ColumnIndex)
			{
			case COL_INDEX_SELECT:
				this.ToggleStateAt(e.RowIndex);
				break;
			}
		}

		/// <summary>
		/// 全選択ボタン押下時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void AllSelectButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.partsArrangementDataArray != null)
			{
				for (int i = 0; i < this.partsArrangementDataArray.Length; i++)
				{
					this.selectRows[i] = true;
				}
				// If the current cell is the check cell and is being edited, RefreshEdit reloads
				// its shown value from the grid's data source, here selectRows.
				if(this.dataGridView.CurrentCellAddress.X == COL_INDEX_SELECT && this.dataGridView.IsCurrentCellInEditMode)
				{
					this.dataGridView.RefreshEdit();
				}
				// Invalidating the column makes the grid read every tick again through
				// CellValueNeeded.
				this.dataGridView.InvalidateColumn(COL_INDEX_SELECT);
				this.UpdateButtonEnable();
			}
		}

		/// <summary>
		/// 全解除ボタン押下時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void AllDeselectButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.partsArrangementDataArray != null)
			{
				for (int i = 0; i < this.partsArrangementDataArray.Length; i++)
				{
					this.selectRows[i] = false;
				}
				// Same steps as select-all; afterwards no row is ticked, so validation fails and
				// OK is disabled.
				if (this.dataGridView.CurrentCellAddress.X == COL_INDEX_SELECT && this.dataGridView.IsCurrentCellInEditMode)
				{
					this.dataGridView.RefreshEdit();
				}
				this.dataGridView.InvalidateColumn(COL_INDEX_SELECT);
				this.UpdateButtonEnable();
			}
		}

		/// <summary>
		/// "道路部材展開時OK"チェックボックスのチェック変更時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param> 
		private void CheckBoxRoadBLOOP_CheckedChanged(object sender, EventArgs e)
		{
			var state = this.checkBoxRoadBLOOP.Checked;
			// Every control in the group except the road box itself takes the road box's state.
			foreach (Control control in this.groupBoxBLOOP.Controls)
			{
				if (control != this.checkBoxRoadBLOOP)
				{
					control.Enabled = state;
				}
			}
			// When road is turned on, the replace rule is applied again, so overwrite stays
			// disabled while replace is ticked: road on with replace on leaves overwrite off.
			if (state)
			{
				this.CheckBoxReplaceBLOOP_CheckedChanged(sender, e);
			}
		}

		/// <summary>
		/// "置き換え"チェックボックスのチェック変更時イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param> 
		private void CheckBoxReplaceBLOOP_CheckedChanged(object sender, EventArgs e)
		{
			// Overwrite can be used only when road is ticked and replace is not; e.g. road on and
			// replace off enables it, and road off disables it whatever replace is.
			this.checkBoxOverwriteBLOOP.Enabled = this.checkBoxRoadBLOOP.Checked && !this.checkBoxReplaceBLOOP.Checked;
		}

		/// <summary>
		/// クローズ前 イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void BLoopPartsArrangementDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Options are saved only on OK; Cancel or closing the window leaves the stored values
			// as they were.
			if (this.DialogResult == DialogResult.OK)
			{
				this.UpdateParameters();
			}
		}

		/// <summary>
		/// 表示後 イベント。
		/// </summary>
		/// <param name="sender">呼び出し元。</param>
		/// <param name="e">イベント 情報。</param>
		private void BLoopPartsArrangementDialog_Shown(object sender, System.EventArgs e)
		{
			// 編集モードにしておく。
			this.dataGridView.CurrentCell = this.dataGridView.Rows[0].Cells[COL_INDEX_KIND];
			// The false argument asks the grid not to select the cell's whole content when editing
			// starts.
			this.dataGridView.BeginEdit(false);
		}
		#endregion

		#region インタフェースの実装
		#region IDisposable メンバー
		/// <summary>
		/// リソースの開放。
		/// </summary>
		/// <param name="disposing">
		/// TRUE:リソースを破棄する。 
		/// FALSE:ファイナライザから呼び出す。他のオブジェクトの参照はできない。
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Owned components are released first, and the finally makes sure the base form is
			// still disposed if that throws. The finalizer path skips managed cleanup and goes
			// straight to the base.
			if (disposing)
			{
				try
				{
					this.DisposeManagedResource();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
		#region コードジェネレータで作成されたコード
		/// <summary>
		/// Designerのサポートに必要なメソッドです。 
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(BLoopPartsArrangementDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.allDeselectButton = new ValleLia.Forms.Controls.FlatButton();
			this.allSelectButton = new ValleLia.Forms.Controls.FlatButton();
			this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.totalCountLabel = new System.Windows.Forms.Label();
			this.groupBoxBLOOP = new System.Windows.Forms.GroupBox();
			this.checkBoxAddSuffixBLOOP = new System.Windows.Forms.CheckBox();
			this.checkBoxRoadBLOOP = new System.Windows.Forms.CheckBox();
			this.checkBoxOverwriteBLOOP = new System.Windows.Forms.CheckBox();
			this.checkBoxReplaceBLOOP = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
			this.groupBoxBLOOP.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// allDeselectButton
			// 
			resources.ApplyResources(this.allDeselectButton, "allDeselectButton");
			this.allDeselectButton.FlatStyle = false;
			this.allDeselectButton.Name = "allDeselectButton";
			this.allDeselectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
			this.allDeselectButton.ButtonClick += new System.EventHandler(this.AllDeselectButton_ButtonClick);
			// 
			// allSelectButton
			// 
			resources.ApplyResources(this.allSelectButton, "allSelectButton");
			this.allSelectButton.FlatStyle = false;
			this.allSelectButton.Name = "allSelectButton";
			this.allSelectButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Left;
			this.allSelectButton.ButtonClick += new System.EventHandler(this.AllSelectButton_ButtonClick);
			// 
			// dataGridView
			// 
			this.dataGridView.AllowUserToAddRows = false;
			this.dataGridView.AllowUserToDeleteRows = false;
			this.dataGridView.AllowUserToResizeColumns = false;
			this.dataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView, "dataGridView");
			this.dataGridView.DisplayDisabled = false;
			this.dataGridView.Name = "dataGridView";
			this.dataGridView.RowHeadersVisible = false;
			this.dataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView.VirtualMode = true;
			this.dataGridView.NotSelectColumnCellClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_NotSelectColumnCellClick);
			this.dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
			this.dataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.DataGridView_CellToolTipTextNeeded);
			this.dataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.DataGridView_CellValueNeeded);
			this.dataGridView.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.DataGridView_CellValuePushed);
			this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.DataGridView_ColumnHeaderMouseClick);
			this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.DataGridView_CurrentCellDirtyStateChanged);
			// 
			// totalCountLabel
			// 
			resources.ApplyResources(this.totalCountLabel, "totalCountLabel");
			this.totalCountLabel.Name = "totalCountLabel";
			// 
			// groupBoxBLOOP
			// 
			resources.ApplyResources(this.groupBoxBLOOP, "groupBoxBLOOP");
			this.groupBoxBLOOP.BackColor = System.Drawing.Color.Transparent;
			this.groupBoxBLOOP.Controls.Add(this.checkBoxAddSuffixBLOOP);
			this.groupBoxBLOOP.Controls.Add(this.checkBoxRoadBLOOP);
			this.groupBoxBLOOP.Controls.Add(this.checkBoxOverwriteBLOOP);
			this.groupBoxBLOOP.Controls.Add(this.checkBoxReplaceBLOOP);
			this.groupBoxBLOOP.Name = "groupBoxBLOOP";
			this.groupBoxBLOOP.TabStop = false;
			// 
			// checkBoxAddSuffixBLOOP
			// 
			resources.ApplyResources(this.checkBoxAddSuffixBLOOP, "checkBoxAddSuffixBLOOP");
			this.checkBoxAddSuffixBLOOP.Name = "checkBoxAddSuffixBLOOP";
			this.checkBoxAddSuffixBLOOP.UseVisualStyleBackColor = true;
			// 
			// checkBoxRoadBLOOP
			// 
			resources.ApplyResources(this.checkBoxRoadBLOOP, "checkBoxRoadBLOOP");
			this.checkBoxRoadBLOOP.BackColor = System.Drawing.SystemColors.Control;
			this.checkBoxRoadBLOOP.Name = "checkBoxRoadBLOOP";
			this.checkBoxRoadBLOOP.UseVisualStyleBackColor = false;
			this.checkBoxRoadBLOOP.CheckedChanged += new System.EventHandler(this.CheckBoxRoadBLOOP_CheckedChanged);
			// 
			// checkBoxOverwriteBLOOP
			// 
			resources.ApplyResources(this.checkBoxOverwriteBLOOP, "checkBoxOverwriteBLOOP");
			this.checkBoxOverwriteBLOOP.Name = "checkBoxOverwriteBLOOP";
			this.checkBoxOverwriteBLOOP.UseVisualStyleBackColor = true;
			// 
			// checkBoxReplaceBLOOP
			// 
			resources.ApplyResources(this.checkBoxReplaceBLOOP, "checkBoxReplaceBLOOP");
			this.checkBoxReplaceBLOOP.Name = "checkBoxReplaceBLOOP";
			this.checkBoxReplaceBLOOP.UseVisualStyleBackColor = true;
			this.checkBoxReplaceBLOOP.CheckedChanged += new System.EventHandler(this.CheckBoxReplaceBLOOP_CheckedChanged);
			// 
			// BLoopPartsArrangementDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBoxBLOOP);
			this.Controls.Add(this.totalCountLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.allDeselectButton);
			this.Controls.Add(this.allSelectButton);
			this.Controls.Add(this.dataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BLoopPartsArrangementDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BLoopPartsArrangementDialog_FormClosing);
			this.Shown += new System.EventHandler(this.BLoopPartsArrangementDialog_Shown);
			((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
			this.groupBoxBLOOP.ResumeLayout(false);
			this.groupBoxBLOOP.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		#region デストラクタで行うIDisposable処理
		/// <summary>
		/// リソースを開放する処理。
		/// </summary>
		private void DisposeManagedResource()
		{
			// The null test covers a form with no owned components.
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}
		#endregion
		#endregion
	}

}
