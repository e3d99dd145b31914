/*
 * Shows the enabled external references as grouped rows in a virtual-mode grid, lets the user tick
 * drawings, and reports the ticked IDs back. Initialize builds the flat `items` list, in which
 * each non-empty group row is followed by its drawing rows, and grid row index equals list index.
 * CellValueNeeded, CellFormatting, CellPainting and the click handler all read that list. Only
 * drawings store a check state; a group row derives its state from its drawings, and setting a
 * group's state writes through to them. Initialize has to run before the getters or the
 * select/deselect buttons are used, since they iterate `items`.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Web.CloudStorage;
using Rectangle = System.Drawing.Rectangle;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms
{
	public partial class ExternalReferenceSelectDialog : Form
	{
		/// <summary>
		/// The designer leaves the form borderless; it becomes sizable only after the DPI font
		/// setup, so MinimumSize captures the scaled starting size and the user cannot shrink the
		/// dialog below it.
		/// </summary>
		public ExternalReferenceSelectDialog()
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			this.FormBorderStyle = FormBorderStyle.Sizable;
			this.MinimumSize = this.Size;

			CheckColumnIndex = this.checkColumn.Index;
			NameColumnIndex = this.nameColumn.Index;
			PathColumnIndex = this.pathColumn.Index;
			PathTypeColumnIndex = this.pathTypeColumn.Index;
		}

		/// <summary>
		/// Cached designer column indices (check, name, path, path type in that order);
		/// CellPainting's range checks rely on path sitting between name and path type.
		/// </summary>
		private readonly int CheckColumnIndex;
		private readonly int NameColumnIndex;
		private readonly int PathColumnIndex;
		private readonly int PathTypeColumnIndex;

		/// <summary>
		/// Row model for the virtual grid: index N here is grid row N, set up by Initialize.
		/// </summary>
		private IList<ExternalItem> items;

		private abstract class ExternalItem
		{
			/// <summary>
			/// 外部参照ID
			/// </summary>
			public uint ID { get; set; }
			/// <summary>
			/// 外部参照名
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// チェック状態
			/// </summary>
			public abstract CheckState CheckState { get; set; }
			/// <summary>
			/// 外部参照配置タイプ
			/// </summary>
			public abstract PathType PathType { get; }
		}

		/// <summary>
		/// A single external reference; Checked is the only stored check state in the dialog.
		/// </summary>
		private class ExternalDrawing : ExternalItem
		{
			/// <summary>
			/// 外部参照場所
			/// </summary>
			public string Path { get; set; }
			/// <summary>
			/// クラウドストレージサービスキー
			/// </summary>
			public string Service { get; set; }
			/// <summary>
			/// クラウドストレージ上の図面ファイルID
			/// </summary>
			public string Identifier { get; set; }
			/// <summary>
			/// 相対パスか？
			/// </summary>
			public bool IsRelative { get; set; }
			/// <summary>
			/// 埋め込みか？
			/// </summary>
			public bool IsEmbed { get; set; }
			/// <summary>
			/// チェック済みか？
			/// </summary>
			public bool Checked { get; set; }

			/// <summary>
			/// チェック状態
			/// </summary>
			public override CheckState CheckState
			{
				get
				{
					// A drawing is always two-state, never Indeterminate.
					return (this.Checked) ? CheckState.Checked : CheckState.Unchecked;
				}
				set
				{
					// Both Unchecked and Indeterminate clear the flag.
					this.Checked = (value == CheckState.Checked);
				}
			}

			/// <summary>
			/// 外部参照配置タイプ
			/// </summary>
			public override PathType PathType
			{
				// Precedence is embed, then relative, then the presence of a cloud file ID; for
				// example, IsEmbed and IsRelative both true yields None.
				get
				{
					if (this.IsEmbed)
					{
						return PathType.None;
					}
					else if (this.IsRelative)
					{
						return PathType.Relative;
					}
					else
					{
						if (string.IsNullOrEmpty(this.Identifier))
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
		}

		private class ExternalGroup : ExternalItem
		{
			/// <summary>
			/// ドローイングリスト
			/// </summary>
			public IList<ExternalDrawing> Drawings { get; set; }

			/// <summary>
			/// チェック状態
			/// </summary>
			public override CheckState CheckState
			{
				get
				{
					// Indexing Drawings[0] requires a non-empty list, which holds because
					// Initialize only puts groups with drawings into `items`. For example,
					// drawings Checked, Checked gives Checked, while Checked, Unchecked gives
					// Indeterminate.
					CheckState result = this.Drawings[0].CheckState;
					for (int index = 1; index < this.Drawings.Count; ++index)
					{
						if (this.Drawings[index].CheckState != result)
						{
							return CheckState.Indeterminate;
						}
					}
					return result;
				}
				set
				{
					// Indeterminate is ignored, so the children keep their individual states.
					if (value != CheckState.Indeterminate)
					{
						for (int index = 0; index < this.Drawings.Count; ++index)
						{
							this.Drawings[index].CheckState = value;
						}
					}
				}
			}

			/// <summary>
			/// 外部参照配置タイプ
			/// </summary>
			public override PathType PathType
			{
				get
				{
					// Group rows have no path type; CellFormatting renders None as an empty cell.
					return PathType.None;
				}
			}
		}

		/// <summary>
		/// None covers both group rows and embedded drawings.
		/// </summary>
		private enum PathType
		{
			None = 0,
			Relative,
			Absolute,
			Identifier,
		}

		/// <summary>
		/// 外部参照設定を初期化する
		/// </summary>
		/// <param name="externalReferenceSetting">外部参照設定</param>
		/// <param name="service">クラウドストレージサービスキー</param>
		/// <param name="basePath">基準パス</param>
		/// <param name="selectedExternalIDs">選択済みの外部参照IDリスト</param>
		/// <param name="documentName">ドキュメント名</param>
		public void Initialize(ExternalReferenceSetting externalReferenceSetting, string service, string basePath, HashSet<uint> selectedExternalIDs, string documentName)
		{
			if (documentName != null)
			{
				this.Text += " - " + documentName;
			}

			// Groups are keyed by name; Dictionary.Add throws on a repeated name, and the empty
			// key is reserved for the fallback group added below.
			var dgrList = new Dictionary<string, ExternalGroup>();
			for (int index = 0; index < externalReferenceSetting.GroupCount; ++index)
			{
				var externalGroup = externalReferenceSetting.GetGroup(index);

				var dgr = new ExternalGroup();
				dgr.ID = externalGroup.ID;
				dgr.Name = externalGroup.Name;
				dgr.Drawings = new List<ExternalDrawing>();

				dgrList.Add(dgr.Name, dgr);
			}

			// Fallback group with ID 0 for drawings whose GroupName matches no listed group.
			var noGroupDgr = new ExternalGroup();
			noGroupDgr.ID = 0;
			noGroupDgr.Name = "グループ未設定";
			noGroupDgr.Drawings = new List<ExternalDrawing>();

			dgrList.Add("", noGroupDgr);

			var externalList = new Dictionary<string, ExternalDrawing>();
			for (int index = 0; index < externalReferenceSetting.Count; ++index)
			{
				var externalItem = externalReferenceSetting.get_Item(index);
				// Disabled references are skipped entirely, so they never appear in the grid or in
				// either returned ID set.
				if (externalItem.Enabled)
				{
					var dg = new ExternalDrawing();

					dg.ID = externalItem.ID;
					dg.Name = externalItem.Name;
					dg.Service = externalItem.CloudStorageService;
					dg.Identifier = externalItem.CloudStorageIdentifier;
					dg.Path = GetPath(externalItem, service, basePath);
					dg.IsRelative = externalItem.RelativePath;
					dg.IsEmbed = externalItem.IsEmbed;
					dg.Checked = selectedExternalIDs.Contains(externalItem.ID);

					ExternalGroup groupDgr = null;
					if (dgrList.TryGetValue(externalItem.GroupName, out groupDgr))
					{
						groupDgr.Drawings.Add(dg);
					}
					else
					{
						noGroupDgr.Drawings.Add(dg);
					}
				}
			}

			// Flatten to group row followed by its drawings; empty groups are dropped, which keeps
			// ExternalGroup.CheckState from indexing an empty list.
			this.items = new List<ExternalItem>();
			foreach (var dgr in dgrList.Values)
			{
				if (dgr.Drawings.Count != 0)
				{
					this.items.Add(dgr);
					foreach (var dg in dgr.Drawings)
					{
						this.items.Add(dg);
					}
				}
			}

			// In virtual mode this row count is what drives the CellValueNeeded requests.
			this.dataGridView.RowCount = this.items.Count;

			// Any non-empty list holds at least one group row plus one drawing, so the count is
			// either 0 (button disabled) or 2 and above.
			selectAllButton.Enabled = (items.Count >= 2);
		}

		/// <summary>
		/// 外部参照設定を初期化する
		/// </summary>
		/// <param name="externalReferenceSetting">外部参照設定</param>
		/// <param name="service">クラウドストレージサービスキー</param>
		/// <param name="basePath">基準パス</param>
		/// <param name="documentName">ドキュメント名</param>
		public void Initialize(ExternalReferenceSetting externalReferenceSetting, string service, string basePath, string documentName)
		{
			// This overload treats every enabled reference as already selected, so all listed
			// drawings start checked.
			var selectedExternalIDs = new HashSet<uint>();
			for (var index = 0; index < externalReferenceSetting.Count; ++index)
			{
				var externalItem = externalReferenceSetting.get_Item(index);
				if (externalItem.Enabled)
				{
					selectedExternalIDs.Add(externalItem.ID);
				}
			}

			Initialize(externalReferenceSetting, service, basePath, selectedExternalIDs, documentName);
		}

		/// <summary>
		/// 追加する必要がある外部参照IDリストを取得する
		/// </summary>
		/// <returns></returns>
		public HashSet<uint> GetSelectedExternalIDs()
		{
			// Group rows are skipped; only checked drawings contribute IDs.
			var selectedExternalIDs = new HashSet<uint>();
			foreach (var item in this.items)
			{
				var dg = item as ExternalDrawing;
				if (dg == null)
				{
					continue;
				}

				if (dg.Checked)
				{
					selectedExternalIDs.Add(dg.ID);
				}
			}
			return selectedExternalIDs;
		}

		/// <summary>
		/// 一覧にあるすべての外部参照IDリストを取得する
		/// </summary>
		/// <returns></returns>
		public HashSet<uint> GetAllDrawingIDs()
		{
			// Every listed drawing ID, regardless of check state.
			var externalIDs = new HashSet<uint>();
			foreach (var item in this.items)
			{
				var dg = item as ExternalDrawing;
				if (dg == null)
				{
					continue;
				}

				externalIDs.Add(dg.ID);
			}
			return externalIDs;
		}

		/// <summary>
		/// Returns only the directory part of the file name. The path is made relative to basePath
		/// only when the item is relative and its storage service matches the caller's; any
		/// exception yields null.
		/// </summary>
		private string GetPath(ExternalReferenceSetting.Item externalItem, string service, string basePath)
		{
			try
			{
				if (externalItem.RelativePath)
				{
					// null and empty are treated as the same service here, because
					// string.Equals(null, "") is false.
					if ((string.IsNullOrEmpty(externalItem.CloudStorageService) && string.IsNullOrEmpty(service)) ||
						string.Equals(externalItem.CloudStorageService, service))
					{
						return Path.GetDirectoryName(StringConvert.MakeRelativePath(basePath, externalItem.FileName));
					}
				}
				return Path.GetDirectoryName(externalItem.FileName);
			}
			catch (Exception)
			{
				// A null path shows as a blank cell; CellFormatting gives the same-folder label
				// only to an empty string, not to null.
				return null;
			}
		}

		/// <summary>
		/// The check column gets a CheckState (CellPainting asserts that type) and the path-type
		/// column gets a PathType that CellFormatting turns into text.
		/// </summary>
		private void DataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				int max = this.items.Count;
				if (e.RowIndex < max)
				{
					var item = this.items[e.RowIndex];
					var dg = item as ExternalDrawing;

					if (e.ColumnIndex == this.CheckColumnIndex)
					{
						e.Value = item.CheckState;
					}
					else if (e.ColumnIndex == this.NameColumnIndex)
					{
						e.Value = item.Name;
					}
					else if (e.ColumnIndex == this.PathColumnIndex)
					{
                        // Groups and embedded drawings show no path.
                        e.Value = (dg != null && !dg.IsEmbed) ? dg.Path : null;
					}
					else if (e.ColumnIndex == this.PathTypeColumnIndex)
					{
						e.Value = item.PathType;
					}
				}
			}
		}

		private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				var count = items.Count;

				if (e.RowIndex < count)
				{
					// Tints the whole group row, every column included.
					if (items[e.RowIndex] is ExternalGroup)
					{
						e.CellStyle.BackColor = Color.Honeydew;
					}

					if (e.ColumnIndex == this.PathColumnIndex)
					{
						var text = e.Value as string;
						// An empty directory means the file sits in the base folder itself.
						if (text != null && text.Length == 0)
						{
							e.Value = ("(同じフォルダ)");
							e.CellStyle.ForeColor = SystemColors.GrayText;
							e.CellStyle.SelectionForeColor = Color.LightGray;
							e.FormattingApplied = true;
						}
					}
					else if (e.ColumnIndex == this.PathTypeColumnIndex)
					{
						// The unboxing cast relies on CellValueNeeded always supplying a PathType
						// for this column.
						var pathType = (PathType)e.Value;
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
				}
			}
		}

		private void DataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				var count = this.items.Count;
				if (e.RowIndex < count)
				{
					var isGroup = (this.items[e.RowIndex] is ExternalGroup);
					if (isGroup)
					{
						// For group rows, the inner borders between the name, path and path-type
						// cells are removed on both sides, so the group name reads as one band
						// across the row.
						if (e.ColumnIndex >= this.PathColumnIndex && e.ColumnIndex <= this.PathTypeColumnIndex)
						{
							e.AdvancedBorderStyle.Left = DataGridViewAdvancedCellBorderStyle.None;
						}

						if (e.ColumnIndex >= this.NameColumnIndex && e.ColumnIndex <= this.PathColumnIndex)
						{
							e.AdvancedBorderStyle.Right = DataGridViewAdvancedCellBorderStyle.None;
						}
					}

					bool selected = e.State.HasFlag(DataGridViewElementStates.Selected);

					if (e.ColumnIndex == this.CheckColumnIndex)
					{
						// Custom drawing shows Indeterminate for mixed groups; Handled stops the
						// default painter from drawing the enum as text.
						e.PaintBackground(e.CellBounds, selected);
						var rectangle = e.CellBounds;
						System.Diagnostics.Debug.Assert(e.Value.GetType() == typeof(CheckState));
						var checkValue = (int)(CheckState)e.Value;
						ControlPaint.DrawCheckBox(e.Graphics, rectangle, (CheckState)checkValue, ButtonState.Normal);
						e.Handled = true;
					}
					else if (e.ColumnIndex == this.NameColumnIndex)
					{
						if (!isGroup)
						{
							// Drawing names are indented by 20 logical units, scaled to device
							// DPI, beneath their group; group names take the default painting.
							var iconMargin = DpiHelper.ToDevice(20);
							var rectangle = e.CellBounds;
							rectangle.X += iconMargin;
							rectangle.Width -= iconMargin;

							Rectangle backgroundRectangle = e.CellBounds;
							e.PaintBackground(backgroundRectangle, selected);
							Color textColor;
							if (selected)
							{
								textColor = e.CellStyle.SelectionForeColor;
							}
							else
							{
								textColor = e.CellStyle.ForeColor;
							}
							ControlPaint.DrawTextItem(e.Graphics, (string)e.FormattedValue, e.CellStyle.Font, rectangle, textColor);
							e.Handled = true;
						}
					}
					else if (e.ColumnIndex == this.PathColumnIndex)
					{
						if (!isGroup)
						{
							string service = (this.items[e.RowIndex] as ExternalDrawing).Service;
							string serviceImage = null;
							string[] serviceKeys = null;
							// Only cloud-backed drawings whose service key parses get the service
							// image; all others fall back to default painting.
							if (!string.IsNullOrEmpty(service) && CloudStorageManager.TryParseCloudStorageKey(service, out serviceImage, out serviceKeys))
							{
								Rectangle backgroundRectangle = e.CellBounds;
								e.PaintBackground(backgroundRectangle, selected);
								Color textColor;
								if (selected)
								{
									textColor = e.CellStyle.SelectionForeColor;
								}
								else
								{
									textColor = e.CellStyle.ForeColor;
								}
								var rectangle = e.CellBounds;
								ControlPaint.DrawImageItem(e.Graphics, serviceImage, (string)e.FormattedValue, e.CellStyle.Font, rectangle, textColor);
								e.Handled = true;
							}
						}
					}
				}
			}
		}
		
		private void DataGridView_NotSelectColumnCellClick(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.RowIndex >= 0)
			{
				var count = this.items.Count;

				if (e.RowIndex < count)
				{
					if (e.ColumnIndex == this.CheckColumnIndex)
					{
						// Anything not fully Checked, including an Indeterminate group, becomes
						// Checked; Checked becomes Unchecked.
						CheckState target = (this.items[e.RowIndex].CheckState == CheckState.Checked) ? CheckState.Unchecked : CheckState.Checked;

						// Clicking inside the selection applies the target to every selected row,
						// while clicking outside it changes only that row. For example, a selected
						// Indeterminate group and a selected drawing both become Checked, and the
						// group's drawings follow.
						if (this.dataGridView.Rows.GetRowState(e.RowIndex).HasFlag(DataGridViewElementStates.Selected))
						{
							for (int index = 0; index < this.dataGridView.RowCount; ++index)
							{
								if (this.dataGridView.Rows.GetRowState(index).HasFlag(DataGridViewElementStates.Selected))
								{
									this.items[index].CheckState = target;
								}
							}
						}
						else
						{
							this.items[e.RowIndex].CheckState = target;
						}

						// Only the check column changes; group states are derived, so repainting
						// that column shows them updated.
						this.dataGridView.InvalidateColumn(e.ColumnIndex);
					}
				}
			}
		}

		/// <summary>
		/// The deselect-all button is enabled only while at least one row is selected.
		/// </summary>
		private void DataGridView_SelectionChanged(object sender, EventArgs e)
		{
			// 1つでも選択されていれば「選択解除」ボタンを有効にする
			for (int index = 0; index < this.dataGridView.RowCount; ++index)
			{
				if (this.dataGridView.Rows.GetRowState(index).HasFlag(DataGridViewElementStates.Selected))
				{
					this.deselectAllButton.Enabled = true;
					return;
				}
			}
			this.deselectAllButton.Enabled = false;
		}

		private void SelectAllButton_ButtonClick(object sender, EventArgs e)
		{
			// Only drawings are set; group rows show Checked through their derived state once the
			// form repaints.
			foreach (var item in this.items)
			{
				var dg = item as ExternalDrawing;
				if (dg == null)
				{
					continue;
				}
				dg.CheckState = System.Windows.Forms.CheckState.Checked;
			}

			this.Refresh();
		}

		private void DeselectAllButton_ButtonClick(object sender, EventArgs e)
		{
			// Same as select-all, but every drawing is set to Unchecked.
			foreach (var item in this.items)
			{
				var dg = item as ExternalDrawing;
				if (dg == null)
				{
					continue;
				}
				dg.CheckState = System.Windows.Forms.CheckState.Unchecked;
			}

			this.Refresh();
		}
	}
}
