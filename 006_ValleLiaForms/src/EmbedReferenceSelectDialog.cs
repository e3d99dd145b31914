/*
 * Shows a grid of external drawings under group header rows and lets the user tick which ones to
 * keep. Initialize turns an ExternalReferenceSetting into a flat list of group and drawing items,
 * seeding each tick from saved choices, embed or error state, or a caller's ID set. The grid runs
 * in virtual mode: CellValueNeeded pulls raw values from that list, CellFormatting turns them into
 * text and colours, and CellPainting draws checkboxes and indents. On close, column widths are
 * always saved, but ticks reach Settings only on OK. Initialize must run before showing, since
 * every handler reads the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Math;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
	/// <summary>
	/// 外部参照選択ダイアログ
	/// </summary>
	public partial class EmbedReferenceSelectDialog : Form
	{
		/// <summary>
		/// キー
		/// </summary>
		private string Key;

		/// <summary>
		/// 設定
		/// </summary>
		private SettingsProvider Settings;

		/// <summary>
		/// チェックＢＯＸ列番号
		/// </summary>
		private readonly int CheckColumnIndex;

		/// <summary>
		/// 名称列番号
		/// </summary>
		private readonly int NameColumnIndex;

		/// <summary>
		/// パス列番号
		/// </summary>
		private readonly int PathColumnIndex;

		/// <summary>
		/// パス種類列番号
		/// </summary>
		private readonly int PathTypeColumnIndex;

		/// <summary>
		/// 状態列番号
		/// </summary>
		private readonly int ReferenceStatusColumnIndex;

		/// <summary>
		/// リスト
		/// </summary>
		private IList<ExternalItem> items;

		/// <summary>
		/// 生成
		/// </summary>
		public EmbedReferenceSelectDialog(string key,
			SettingsProvider settings)
		{
			// Key prefixes every Settings and Parameters key this dialog reads or writes, so
			// dialogs built with different keys keep separate state.
			Key = key;
			Settings = settings;

			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// The designer leaves the border at None; switching to Sizable here makes the window
			// resizable, and MinimumSize pins the size reached so far as the smallest allowed.
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimumSize = Size;

			// Indexes are cached only after InitializeComponent has created the columns; every
			// grid handler compares e.ColumnIndex against these.
			CheckColumnIndex = checkColumn.Index;
			NameColumnIndex = nameColumn.Index;
			PathColumnIndex = pathColumn.Index;
			PathTypeColumnIndex = pathTypeColumn.Index;
			ReferenceStatusColumnIndex = referenceStatusColumn.Index;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(ExternalReferenceSetting externalReferenceSetting, string service, string basePath,
			HashSet<uint> selectedExternalIDs, HashSet<uint> skippedIds)
		{
			// A null skippedIds is treated as an empty set.
			HashSet<uint> skippedExternalIds = new HashSet<uint>();
			if (skippedIds != null)
			{
				skippedExternalIds.UnionWith(skippedIds);
			}

			// グループ作成
			Dictionary<string, ExternalGroup> map = new Dictionary<string, ExternalGroup>();
			// Group names become dictionary keys, so two groups with the same name, or a group
			// whose name is the empty string (the key used for the unset group below), make Add
			// throw.
			for (int id = 0; id < externalReferenceSetting.GroupCount; ++id)
			{
				ExternalReferenceSetting.GroupItem groupItem = externalReferenceSetting.GetGroup(id);
				ExternalGroup group = new ExternalGroup();
				group.ID = groupItem.ID;
				group.Name = groupItem.Name;
				group.Drawings = new List<ExternalDrawing>();
				map.Add(group.Name, group);
			}
			ExternalGroup noneGroup = new ExternalGroup();
			noneGroup.ID = 0;
			noneGroup.Name = "グループ未設定";
			noneGroup.Drawings = new List<ExternalDrawing>();
			// Drawings whose GroupName is empty or matches no group both land in this unset group.
			map.Add("", noneGroup);

			// 図面リスト
			int drawingCount = Settings.GetInt32(Key + ".DrawingCount", 0);
			// Holds the choices written by UpdateParameters: DrawingCount entries, each .Item.n
			// giving a drawing ID and .Drawing.ID its tick; missing entries read as 0 or false,
			// and a repeated ID keeps its last value.
			Dictionary<uint, bool> dialogDictionary = new Dictionary<uint, bool>();
			for (int id = 0; id < drawingCount; ++id)
			{
				uint externalItemId = Settings.GetUInt32(Key + ".Item." + id, 0);
				bool checkState = Settings.GetBoolean(Key + ".Drawing." + externalItemId, false);
				dialogDictionary[externalItemId] = checkState;
			}

			// リスト作成
			for (int index = 0; index < externalReferenceSetting.Count; ++index)
			{
				ExternalReferenceSetting.Item externalItem = externalReferenceSetting.get_Item(index);
				ExternalDrawing item = new ExternalDrawing();
				item.ID = externalItem.ID;
				item.Enable = externalItem.Enabled;
				item.Name = externalItem.Name;
				item.Service = externalItem.CloudStorageService;
				item.Identifier = externalItem.CloudStorageIdentifier;
				item.Path = GetPath(externalItem, service, basePath);
				item.IsRelative = externalItem.RelativePath;
				item.IsEmbed = externalItem.IsEmbed;
				// A drawing listed in skippedIds counts as skipped rather than as an error, even
				// when IsErrorOrSkipped is set.
				item.IsError = externalItem.IsErrorOrSkipped && !skippedExternalIds.Contains(externalItem.ID);
				item.IsSkipped = skippedExternalIds.Contains(externalItem.ID);
				// Initial tick, in priority order: a saved choice wins, then embedded drawings
				// start ticked, then error drawings start unticked, and any other drawing is
				// ticked only if its ID is in selectedExternalIDs. E.g. ID 5 with no saved entry,
				// not embedded, not in error and in the set starts ticked.
				if (dialogDictionary.ContainsKey(item.ID))
				{
					item.Checked = dialogDictionary[item.ID];
				}
				else if (item.IsEmbed)
				{
					item.Checked = true;
				}
				else if (item.IsError)
				{
					item.Checked = false;
				}
				else
				{
					item.Checked = selectedExternalIDs.Contains(externalItem.ID);
				}
				ExternalGroup group = null;
				if (map.TryGetValue(externalItem.GroupName, out group))
				{
					group.Drawings.Add(item);
				}
				else
				{
					noneGroup.Drawings.Add(item);
				}
			}

			// リストビュー登録
			items = new List<ExternalItem>();
			// Each non-empty group adds its header row followed by its drawings; empty groups are
			// dropped, which keeps ExternalGroup.CheckState from reading Drawings[0] of an empty
			// list.
			foreach (ExternalGroup group in map.Values)
			{
				if (0 < group.Drawings.Count)
				{
					items.Add(group);
					foreach (ExternalDrawing drawing in group.Drawings)
					{
						items.Add(drawing);
					}
				}
			}
			// Setting RowCount is all the virtual-mode grid needs; cell contents come from
			// CellValueNeeded.
			dataGridView.RowCount = items.Count;
			// Any non-empty list holds at least one header and one drawing, so two rows is the
			// smallest list with something to tick.
			selectAllButton.Enabled = (2 <= items.Count);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(ExternalReferenceSetting externalReferenceSetting, string service, string basePath, HashSet<uint> skippedIds)
		{
			// 正常アイテムのみを参照中に設定
			HashSet<uint> selectedExternalIDs = new HashSet<uint>();
			// Preselects every enabled reference, then hands everything to the main Initialize.
			for (int i = 0; i < externalReferenceSetting.Count; ++i)
			{
				ExternalReferenceSetting.Item item = externalReferenceSetting.get_Item(i);
				if (item.Enabled)
				{
					selectedExternalIDs.Add(item.ID);
				}
			}
			Initialize(externalReferenceSetting, service, basePath, selectedExternalIDs, skippedIds);
		}

		/// <summary>
		/// 選択リスト取得
		/// </summary>
		public HashSet<uint> GetSelectedExternalIDs()
		{
			// Header rows are skipped; the result holds every drawing whose Checked is true,
			// embedded ones included.
			HashSet<uint> result = new HashSet<uint>();
			foreach (ExternalItem item in items)
			{
				if (item is ExternalDrawing drawing)
				{
					if (drawing.Checked)
					{
						result.Add(drawing.ID);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// ダイアログの設定を復元する
		/// </summary>
		public void RestoreDialogState()
		{
			// Keys take the form Key + "ColumnWidth." + column, e.g. Key "K" gives
			// "KColumnWidth.Name"; the current width serves as the fallback.
			nameColumn.Width = Parameters.GetDots(Key + "ColumnWidth" + "." + "Name", nameColumn.Width, false);
			pathColumn.Width = Parameters.GetDots(Key + "ColumnWidth" + "." + "Path", pathColumn.Width, false);
			pathTypeColumn.Width = Parameters.GetDots(Key + "ColumnWidth" + "." + "PathType", pathTypeColumn.Width, false);
			referenceStatusColumn.Width = Parameters.GetDots(Key + "ColumnWidth" + "." + "ReferenceStatus", referenceStatusColumn.Width, false);
		}

		/// <summary>
		/// ダイアログの設定を保存する
		/// </summary>
		public void SaveDialogState()
		{
			// Uses the same keys as RestoreDialogState; FormClosed calls it whatever the dialog
			// result.
			Parameters.SetDots(Key + "ColumnWidth" + "." + "Name", nameColumn.Width);
			Parameters.SetDots(Key + "ColumnWidth" + "." + "Path", pathColumn.Width);
			Parameters.SetDots(Key + "ColumnWidth" + "." + "PathType", pathTypeColumn.Width);
			Parameters.SetDots(Key + "ColumnWidth" + "." + "ReferenceStatus", referenceStatusColumn.Width);
		}

		/// <summary>
		/// 設定項目値の更新
		/// </summary>
		public void UpdateParameters()
		{
			int drawingCount = 0;
			// Old entries are removed first so IDs no longer listed leave nothing behind. E.g. Key
			// "K" with drawing 7 ticked and 9 not writes K.Item.0=7, K.Item.1=9, K.Drawing.7=true,
			// K.Drawing.9=false and K.DrawingCount=2, which Initialize reads back.
			Settings.RemoveStartsWith(Key + ".Item.");
			Settings.RemoveStartsWith(Key + ".Drawing.");
			foreach (ExternalItem item in items)
			{
				if (item is ExternalDrawing drawing)
				{
					Settings.set_UInt32(Key + ".Item." + drawingCount, drawing.ID);
					Settings.set_Boolean(Key + ".Drawing." + drawing.ID, drawing.Checked);
					++drawingCount;
				}
			}
			Settings.set_Int32(Key + ".DrawingCount", drawingCount);
		}

		/// <summary>
		/// 外部参照項目からパスを取得
		/// </summary>
		/// <param name="externalItem">外部参照項目</param>
		/// <param name="service">サービス名</param>
		/// <param name="basePath">基準フォルダパス</param>
		/// <returns>パス</returns>
		private string GetPath(ExternalReferenceSetting.Item externalItem, string service, string basePath)
		{
			try
			{
				// Only relative references whose service matches the given one are made relative
				// to basePath; null and empty services count as equal here, which string.Equals
				// alone would not do.
				if (externalItem.RelativePath)
				{
					if (((string.IsNullOrEmpty(externalItem.CloudStorageService) && string.IsNullOrEmpty(service))
									|| string.Equals(externalItem.CloudStorageService, service)))
					{
						if (string.IsNullOrEmpty(basePath))
						{
							// Path.GetDirectoryName gives the empty string for a bare file name
							// such as "a.txt", which CellFormatting shows as the same-folder
							// label.
							return System.IO.Path.GetDirectoryName(externalItem.FileName);
						}
						else
						{
							return System.IO.Path.GetDirectoryName(StringConvert.MakeRelativePath(basePath, externalItem.FileName));
						}
					}
				}
				return System.IO.Path.GetDirectoryName(externalItem.FileName);
			}
			catch (Exception)
			{
			}
			// Any exception while building the path yields null, which leaves the path cell blank.
			return null;
		}

		/// <summary>
		/// ＤＡＴＡ表示用
		/// </summary>
		private void DataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			// Skips the header row (-1) and any index past the item list.
			if (0 <= e.RowIndex)
			{
				int rowCount = items.Count;
				if (e.RowIndex < rowCount)
				{
					ExternalItem item = items[e.RowIndex];
					ExternalDrawing drawing = item as ExternalDrawing;
					// Values here are raw CheckState and enum values, turned into text by
					// CellFormatting; the path is null for group rows and embedded drawings.
					if (e.ColumnIndex == CheckColumnIndex)
					{
						e.Value = item.CheckState;
					}
					else if (e.ColumnIndex == NameColumnIndex)
					{
						e.Value = item.Name;
					}
					else if (e.ColumnIndex == PathColumnIndex)
					{
						e.Value = drawing != null && !drawing.IsEmbed ? drawing.Path : null;
					}
					else if (e.ColumnIndex == PathTypeColumnIndex)
					{
						e.Value = item.PathType;
					}
					else if (e.ColumnIndex == ReferenceStatusColumnIndex)
					{
						// Status precedence is Error, Embed, Skipped, then Enable picks Reference
						// or Disable; group rows get None, which formats as empty text.
						if (drawing != null)
						{
							if (drawing.IsError)
							{
								e.Value = ReferenceStatus.Error;
							}
							else if (drawing.IsEmbed)
							{
								e.Value = ReferenceStatus.Embed;
							}
							else if (drawing.IsSkipped)
							{
								e.Value = ReferenceStatus.Skipped;
							}
							else if (drawing.Enable)
							{
								e.Value = ReferenceStatus.Reference;
							}
							else
							{
								e.Value = ReferenceStatus.Disable;
							}
						}
						else
						{
							e.Value = ReferenceStatus.None;
						}
					}
				}
			}
		}

		/// <summary>
		/// ＤＡＴＡ表示用フォーマット
		/// </summary>
		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (0 <= e.RowIndex)
			{
				int rowCount = items.Count;
				if (e.RowIndex < rowCount)
				{
					ExternalDrawing drawing = items[e.RowIndex] as ExternalDrawing;
					
                    bool isGroup = items[e.RowIndex] is ExternalGroup;
                    
                    // Embedded and error rows are greyed, with selection colours set to the same
                    // greys so selecting them shows no highlight.
                    bool disable = drawing != null && (drawing.IsEmbed || drawing.IsError);
					if (isGroup)
					{
						e.CellStyle.BackColor = Color.Honeydew;
                    }
					if (disable)
					{
						e.CellStyle.BackColor = Color.LightGray;
						e.CellStyle.ForeColor = Color.DarkGray;
						e.CellStyle.SelectionBackColor = Color.LightGray;
						e.CellStyle.SelectionForeColor = Color.DarkGray;
					}

					if (e.ColumnIndex == PathColumnIndex)
					{
						// Only an empty string becomes the same-folder label; a null path, from a
						// group or embedded row, stays blank.
						string path = e.Value as string;
						if (path != null && path.Length == 0)
						{
							e.Value = "(同じフォルダ)";
							if (!disable)
							{
								e.CellStyle.ForeColor = SystemColors.GrayText;
								e.CellStyle.SelectionForeColor = Color.LightGray;
							}
							e.FormattingApplied = true;
						}
					}
					else if (e.ColumnIndex == PathTypeColumnIndex)
					{
						// These casts rely on CellValueNeeded always supplying a PathType or
						// ReferenceStatus for these columns.
						PathType pathType = (PathType)e.Value;
						if (pathType == PathType.Relative)
						{
							e.Value = "相対";
						}
						else if (pathType == PathType.Absolute)
						{
							e.Value = "絶対";
						}
						else if (pathType == PathType.Identifier)
						{
							e.Value = "ファイルID";
						}
						else
						{
							e.Value = "";
						}
					}
					else if (e.ColumnIndex == ReferenceStatusColumnIndex)
					{
						ReferenceStatus referenceStatus = (ReferenceStatus)e.Value;
						if (referenceStatus == ReferenceStatus.Error)
						{
							e.Value = "ロードできませんでした";
						}
						else if (referenceStatus == ReferenceStatus.Embed)
						{
							e.Value = "現在の図面に取り込み済み";
						}
						else if (referenceStatus == ReferenceStatus.Reference)
						{
							e.Value = "参照中";
						}
						else if (referenceStatus == ReferenceStatus.Skipped)
						{
							e.Value = "ロードをスキップしました";
						}
						else if (referenceStatus == ReferenceStatus.Disable)
						{
							e.Value = "参照されていません";
						}
						else
						{
							e.Value = "";
						}
					}
				}
			}
		}

		/// <summary>
		/// 枠の描画
		/// </summary>
		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (0 <= e.RowIndex)
			{
				int rowCount = items.Count;
				if (e.RowIndex < rowCount)
				{
					ExternalDrawing drawing = items[e.RowIndex] as ExternalDrawing;

					bool isGroup = items[e.RowIndex] is ExternalGroup;
					if (isGroup)
					{
						if (e.ColumnIndex >= ReferenceStatusColumnIndex && e.ColumnIndex <= PathTypeColumnIndex)
						{
							e.AdvancedBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;
						}
						// On group header rows the right borders from the name column through the
						// status column are dropped, so the header reads as one band.
						if (e.ColumnIndex >= NameColumnIndex && e.ColumnIndex <= ReferenceStatusColumnIndex)
						{
							e.AdvancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
						}
					}

					bool selected = e.State.HasFlag(DataGridViewElementStates.Selected);
					// The check column is painted entirely here, and e.Handled stops the grid from
					// drawing the raw CheckState as text. Embedded drawings show a disabled ticked
					// box and error drawings a disabled empty one; other rows, groups included,
					// draw e.Value, so a mixed group shows Indeterminate.
					if (e.ColumnIndex == CheckColumnIndex)
					{
						Rectangle rect = e.CellBounds;
						e.PaintBackground(rect, selected);
						if (drawing != null && (drawing.IsEmbed || drawing.IsError))
						{
							if (drawing.IsEmbed)
							{
								Rectangle rect2 = e.CellBounds;
								ControlPaint.DrawCheckBox(e.Graphics, rect2, CheckState.Checked, ButtonState.Disabled);
							}
							else
							{
								Rectangle rect2 = e.CellBounds;
								ControlPaint.DrawCheckBox(e.Graphics, rect2, CheckState.Unchecked, ButtonState.Disabled);
							}
						}
						else
						{
							Rectangle rect2 = e.CellBounds;
							CheckState checkState = (CheckState)e.Value;
							ControlPaint.DrawCheckBox(e.Graphics, rect2, checkState, ButtonState.Normal);
						}
						e.Handled = true;
					}
					else if (e.ColumnIndex == NameColumnIndex)
					{
						// Drawing names are drawn 20 units right, converted to device pixels, so
						// they sit indented under their header; group names fall through to
						// default painting.
						if (!isGroup)
						{
							int indent = DpiHelper.ToDevice(10 * 2);
							Rectangle rect2 = e.CellBounds;
							rect2.X = rect2.X + indent;
							rect2.Width = rect2.Width - indent;

							Rectangle rect = e.CellBounds;
							e.PaintBackground(rect, selected);
							Color color = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
							ControlPaint.DrawTextItem(e.Graphics, (string)e.FormattedValue, e.CellStyle.Font, rect2, color);
							e.Handled = true;
						}
					}
					else if (e.ColumnIndex == PathColumnIndex)
					{
						// Only drawings with a cloud service are custom painted, passing the
						// service with the formatted path; the cast holds because every non-group
						// row is an ExternalDrawing.
						if (!isGroup)
						{
							string service = ((ExternalDrawing)items[e.RowIndex]).Service;
							if (!string.IsNullOrEmpty(service))
							{
								Rectangle rect = e.CellBounds;
								e.PaintBackground(rect, selected);
								Color color = selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor;
								Rectangle rect2 = e.CellBounds;
								ControlPaint.DrawImageItem(e.Graphics, service, (string)e.FormattedValue, e.CellStyle.Font, rect2, color);
								e.Handled = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// チェックボックスクリック対応
		/// </summary>
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (0 <= e.RowIndex)
			{
				int rowCount = items.Count;
				if (e.RowIndex < rowCount)
				{
					if (e.ColumnIndex == CheckColumnIndex)
					{
						// A mixed group is resolved from its enabled drawings only. E.g. enabled
						// drawings all unticked plus one ticked embedded drawing read
						// Indeterminate, resolve to Unchecked and so become ticked; disagreeing
						// enabled drawings also resolve to Unchecked; a group with no enabled
						// drawing resolves to Checked.
						CheckState checkState = items[e.RowIndex].CheckState;
						if (items[e.RowIndex] is ExternalGroup && checkState == CheckState.Indeterminate)
						{
							ExternalGroup group = items[e.RowIndex] as ExternalGroup;
							CheckState? groupState = null;
							for (int i = 0; i < group.Drawings.Count; ++i)
							{
								if (group.Drawings[i].IsEmbed || group.Drawings[i].IsError)
								{
									continue;
								}
								if (groupState != null)
								{
									if (groupState != group.Drawings[i].CheckState)
									{
										// 混在時はチェックする
										groupState = CheckState.Unchecked;
										break;
									}
								}
								else
								{
									groupState = group.Drawings[i].CheckState;
								}
							}
							checkState = groupState.GetValueOrDefault(CheckState.Checked);
						}

        				// チェック処理
						CheckState checkState2 = CheckState.Unchecked;
						// The new state is the opposite of the effective one, so Indeterminate
						// counts as not checked and becomes Checked.
						if (checkState != CheckState.Checked)
						{
							checkState2 = CheckState.Checked;
						}
						// Clicking the box of a selected row applies the new state to every
						// selected row, groups passing it on to their drawings; an unselected row
						// changes alone.
						if (dataGridView.Rows.GetRowState(e.RowIndex).HasFlag(DataGridViewElementStates.Selected))
						{
							for (int i = 0; i < dataGridView.RowCount; ++i)
							{
								if (dataGridView.Rows.GetRowState(i).HasFlag(DataGridViewElementStates.Selected))
								{
									items[i].CheckState = checkState2;
								}
							}
						}
						else
						{
							items[e.RowIndex].CheckState = checkState2;
						}
						// Group rows recompute their state from their drawings when the column
						// repaints.
						dataGridView.InvalidateColumn(e.ColumnIndex);
					}
				}
			}
		}

		/// <summary>
		/// 選択状態変更対応
		/// </summary>
		private void DataGridView_SelectionChanged(object sender, System.EventArgs e)
		{
			// Enabled while at least one row is selected, disabled otherwise.
			for (int row = 0; row < dataGridView.RowCount; ++row)
			{
				if (dataGridView.Rows.GetRowState(row).HasFlag(DataGridViewElementStates.Selected))
				{
					deselectAllButton.Enabled = true;
					return;
				}
			}
			deselectAllButton.Enabled = false;
		}

		/// <summary>
		/// 全てを選択ボタン
		/// </summary>
		private void SelectAllButton_ButtonClick(object sender, System.EventArgs e)
		{
			// The CheckState setter leaves embedded and error drawings unchanged; Refresh makes
			// the virtual grid pull the new states.
			foreach (ExternalItem item in items)
			{
				if (item is ExternalDrawing drawing)
				{
					drawing.CheckState = CheckState.Checked;
				}
			}
			Refresh();
		}

		/// <summary>
		/// 全てを選択解除ボタン
		/// </summary>
		private void DeselectAllButton_ButtonClick(object sender, System.EventArgs e)
		{
			// Works like select all, but unticks.
			foreach (ExternalItem item in items)
			{
				if (item is ExternalDrawing drawing)
				{
					drawing.CheckState = CheckState.Unchecked;
				}
			}
			Refresh();
		}

		/// <summary>
		/// OKボタン、キャンセルボタン対応
		/// </summary>
		private void EmbedReferenceSelectDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Cancel or any other result leaves the saved ticks untouched.
			SaveDialogState();
			if (DialogResult == DialogResult.OK)
			{
				UpdateParameters();
			}
		}

		/// <summary>
		/// ダイアログ再表示対応
		/// </summary>
		private void EmbedReferenceSelectDialog_Shown(object sender, EventArgs e)
		{
			// Saved widths replace the designer widths each time the dialog appears.
			RestoreDialogState();
		}

		/// <summary>
		/// 項目
		/// </summary>
		private abstract class ExternalItem
		{
			/// <summary>
			/// ＩＤ
			/// </summary>
			public uint ID
			{
				get;
				set;
			}

			/// <summary>
			/// 名称
			/// </summary>
			public string Name
			{
				get;
				set;
			}

			/// <summary>
			/// チェック状態
			/// </summary>
			public abstract CheckState CheckState
			{
				// Drawings map their Checked flag; groups derive the state from their drawings.
				get;
				set;
			}

			/// <summary>
			/// パス種別
			/// </summary>
			public abstract PathType PathType
			{
				get;
			}
		}

		/// <summary>
		/// 外部図面
		/// </summary>
		private class ExternalDrawing : ExternalItem
		{
			/// <summary>
			/// パス
			/// </summary>
			public string Path
			{
				get;
				set;
			}

			/// <summary>
			/// サービス
			/// </summary>
			public string Service
			{
				get;
				set;
			}

			/// <summary>
			/// 識別子
			/// </summary>
			public string Identifier
			{
				get;
				set;
			}

			/// <summary>
			/// 有効
			/// </summary>
			public bool Enable
			{
				get;
				set;
			}

			/// <summary>
			/// 相対パス
			/// </summary>
			public bool IsRelative
			{
				get;
				set;
			}

			/// <summary>
			/// 同梱
			/// </summary>
			public bool IsEmbed
			{
				get;
				set;
			}

			/// <summary>
			/// 外部図面選択状態
			/// </summary>
			public bool Checked
			{
				get;
				set;
			}

			/// <summary>
			/// 外部図面にエラー状態
			/// </summary>
			public bool IsError
			{
				get;
				set;
			}

			/// <summary>
			/// 外部図面にスキップ状態
			/// </summary>
			public bool IsSkipped
			{
				get;
				set;
			}

			/// <summary>
			/// チェック状態
			/// </summary>
			public override CheckState CheckState
			{
				get
				{
					// A drawing only ever reports Checked or Unchecked.
					return Checked ? CheckState.Checked : CheckState.Unchecked;
				}
				set
				{
					// Embedded and error drawings keep the tick set at Initialize; assignments to
					// them are ignored, which is how select all, deselect all and group toggles
					// skip them.
					if (IsEmbed == false && IsError == false)
					{
						// Any value other than Checked, Indeterminate included, unticks.
						Checked = value == CheckState.Checked;
					}
				}
			}

			/// <summary>
			/// パス種別
			/// </summary>
			public override PathType PathType
			{
				get
				{
					// Precedence: embedded has no path type, then the relative flag, then a
					// non-empty identifier picks Identifier over Absolute.
					if (IsEmbed) return PathType.None;
					if (IsRelative) return PathType.Relative;
					if (string.IsNullOrEmpty(Identifier))
					{
						return PathType.Absolute;
					}
					else
					{
						return PathType.Identifier;
					}
				}
			}
		}

		/// <summary>
		/// 項目グループ
		/// </summary>
		private class ExternalGroup : ExternalItem
		{
			/// <summary>
			/// 外部図面リスト
			/// </summary>
			public IList<ExternalDrawing> Drawings
			{
				get;
				set;
			}

			/// <summary>
			/// チェック状態
			/// </summary>
			public override CheckState CheckState
			{
				get
				{
					// Needs at least one drawing. Returns the shared state when all drawings
					// agree, embedded and error ones included, else Indeterminate.
					CheckState first = Drawings[0].CheckState;
					for (int i = 1; i < Drawings.Count; ++i)
					{
						if (Drawings[i].CheckState != first)
						{
							return CheckState.Indeterminate;
						}
					}
					return first;
				}
				set
				{
					// Indeterminate is ignored; other values go to every drawing, whose own setter
					// skips embedded and error ones.
					if (value != CheckState.Indeterminate)
					{
						for (int i = 0; i < Drawings.Count; ++i)
						{
							Drawings[i].CheckState = value;
						}
					}
				}
			}

			/// <summary>
			/// パス種別
			/// </summary>
			public override PathType PathType
			{
				get
				{
					// Group rows have no path type, which formats as empty text.
					return PathType.None;
				}
			}
		}

		/// <summary>
		/// パス種別
		/// </summary>
		private enum PathType
		{
			None,		// なし
			Relative,	// 相対
			Absolute,	// 絶対
			Identifier,	// ファイル識別子
		}

		/// <summary>
		/// リファレンス状態
		/// </summary>
		private enum ReferenceStatus
		{
			/// <summary>
			/// Used for group header rows.
			/// </summary>
			None,
			Reference,
			Embed,
			Skipped,
			Disable,
			Error,
		}
    }
}
