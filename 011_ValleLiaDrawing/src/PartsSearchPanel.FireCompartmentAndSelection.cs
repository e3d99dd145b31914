/*
 * Tracks which fire-compartment check rows need an idle-time refresh, runs the search from the key
 * box with a keyword history capped at 20 entries, and keeps grid selection, entity highlight
 * colours and document commands in step. The SetUpdate methods only ever raise the
 * UpdaterRbberCreateItemsInIdle flag on items stored in column 1 of dataTable rows.
 * UpdateSearchItemOfFireCompartmentChecks recalculates through PartsSearchPanelDatabase and then
 * clears every flag. cacheSelectedRows holds the rows that were selected last time; both selection
 * paths rebuild it and recolour entities from it. The init field is raised around ClearList in the
 * search handler and for the whole of UpdateSelectedEntities.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public partial class PartsSearchPanel : UserControl
	{
		/// <summary>
		/// Flags an item when one of the given IDs equals its ExternalID or is among its displayed
		/// entities. A null or empty list changes nothing. Items already flagged are skipped, and
		/// this method never lowers a flag.
		/// </summary>
		public void SetUpdateSearchItemOfFireCompartmentChecksInIdleByExternalID(List<uint> removeExternalIDs)
		{
			if (removeExternalIDs != null && removeExternalIDs.Count != 0)
			{
				SearchItemOfFireCompartmentCheck item;
				for (int i = 0; i < this.dataTable.Rows.Count; i++)
				{
					DataRow dataRow = this.dataTable.Rows[i];
					if (dataRow != null)
					{
						// Rows whose column 1 holds any other type come out null from the cast and
						// are ignored.
						item = (dataRow[1] as SearchItemOfFireCompartmentCheck);
						if (item != null && !item.UpdaterRbberCreateItemsInIdle)
						{
							foreach (uint current in removeExternalIDs)
							{
								if (item.ExternalID == current)
								{
									item.UpdaterRbberCreateItemsInIdle = true;
								}
								else if (item.ContainsDispEntityExternalID(current))
								{
									item.UpdaterRbberCreateItemsInIdle = true;
								}
							}
						}
					}
				}
				// KeepAlive keeps this instance reachable up to this point; it is called on both
				// branches.
				GC.KeepAlive(this);
			}
			else
			{
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Tests run in order: a model item (ExternalID 0) whose own ID is in ids; then any item
		/// whose displayed entities match ids; then, for an external item and only when ids include
		/// a document settings entity, a fresh confirmation check. includesSettings is computed
		/// once, before the loop.
		/// </summary>
		public void SetUpdateSearchItemOfFireCompartmentChecksInIdle(UInt32Collection ids)
		{
			uint text;
			SearchItemOfFireCompartmentCheck item;
			bool includesSettings = this.PartsSearchPanelDatabase.IncludingDocumentSettingsEntity(ids);
			for (int i = 0; i < this.dataTable.Rows.Count; i++)
			{
				DataRow dataRow = this.dataTable.Rows[i];
				if (dataRow != null)
				{
					item = (dataRow[1] as SearchItemOfFireCompartmentCheck);
					if (item != null)
					{
						if (!item.UpdaterRbberCreateItemsInIdle)
						{
							if (item.ExternalID == 0u && ids.Contains(item.ID))
							{
								item.UpdaterRbberCreateItemsInIdle = true;
							}
							else
							{
								if (item.ContainsDispEntityIDs(ids))
								{
									item.UpdaterRbberCreateItemsInIdle = true;
								}
								else
								{
									// The flag is raised only when the stored Comfirmed differs
									// from the newly queried state. For example, Comfirmed true
									// and a query result of false give update 1, so the item is
									// flagged. This branch runs only while the flag is false, so
									// writing false leaves it as it was.
									if ((text = item.ExternalID) != 0u && includesSettings)
									{
										EntityKey key = new EntityKey(text, item.ID);
										byte confirmed = (byte)(this.PartsSearchPanelDatabase.InIdleByExternalFirePenetrationComfirmed(key, item.FireCompartmentID) ? 1 : 0);
										byte update;
										if (item.Comfirmed == (confirmed != 0))
										{
											update = 0;
										}
										else
										{
											update = 1;
										}
										item.UpdaterRbberCreateItemsInIdle = (update != 0);
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Lowers the flag on every check item so that the next batch of changes starts from none.
		/// </summary>
		public void ClearUpdateSearchItemOfFireCompartmentInIdle()
		{
			for (int i = 0; i < this.dataTable.Rows.Count; i++)
			{
				DataRow dataRow = this.dataTable.Rows[i];
				if (dataRow != null)
				{
					SearchItemOfFireCompartmentCheck item = dataRow[1] as SearchItemOfFireCompartmentCheck;
					if (item != null)
					{
						item.UpdaterRbberCreateItemsInIdle = false;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Does nothing without a database. Otherwise it recalculates with the grid layout
		/// suspended and only afterwards clears the flags.
		/// </summary>
		public void UpdateSearchItemOfFireCompartmentChecks()
		{
			if (this.PartsSearchPanelDatabase != null)
			{
				this.dataGridViewParts.SuspendLayout();
				this.PartsSearchPanelDatabase.Recalculate();
				this.dataGridViewParts.ResumeLayout();
				this.ClearUpdateSearchItemOfFireCompartmentInIdle();
			}
		}
		/// <summary>
		/// Runs the same recalculation, but with no null check on the database, and it leaves the
		/// flags as they are.
		/// </summary>
		public void SetRubberItemOfFireCompartmentCheck()
		{
			this.dataGridViewParts.SuspendLayout();
			this.PartsSearchPanelDatabase.Recalculate();
			this.dataGridViewParts.ResumeLayout();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// U1 marshals each bool as a single byte.
		/// </summary>
		public void SetFlagFirePenetration([MarshalAs(UnmanagedType.U1)] bool isNg, [MarshalAs(UnmanagedType.U1)] bool isUnconfirmed)
		{
			this.checkBoxPenetrationNg.Checked = isNg;
			this.checkBoxPenetrationUnconfirmed.Checked = isUnconfirmed;
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Enter pressed while the key box has focus runs the search, and returning true marks the
		/// key as handled. Every other key goes to the base handling.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		protected override bool ProcessDialogKey(Keys keyData)
		{
			bool result;
			if (keyData == Keys.Return && this.valueBoxKey.ContainsFocus)
			{
				this.ButtonSearch_ButtonClick(null, EventArgs.Empty);
				result = true;
			}
			else
			{
				result = base.ProcessDialogKey(keyData);
			}
			return result;
		}
		/// <summary>
		/// The typed text is saved before AcquireKeyHistory and written back after it, so the value
		/// survives whatever that call does to the box.
		/// </summary>
		public void ValueBoxKey_DropDown(object sender, EventArgs e)
		{
			string text = this.valueBoxKey.Value;
			this.AcquireKeyHistory();
			this.valueBoxKey.Value = text;
			GC.KeepAlive(this);
		}
		public void ButtonSearch_ButtonClick(object sender, EventArgs e)
		{
			// The list is cleared before the key is checked, so even an empty key empties the
			// results. cleared records whether ClearList returned non-null, and only that case
			// triggers the redraw below.
			this.init = true;
			bool cleared = this.ClearList() != null;
			this.init = false;
			string text = this.valueBoxKey.Value.Trim();
			if (string.IsNullOrEmpty(text))
			{
				GC.KeepAlive(this);
			}
			else
			{
				this.Document.OnCommand("Cmd.Drawing.PartsSearch");
				this.AcquireKeyHistory();
				// An index above 0 moves the key to the front. Index 0 means the key is already
				// first, so nothing changes. A negative index inserts the key at the front. The
				// list is then trimmed to 20: with 20 entries and a new key there are 21, so 1
				// item is removed starting at index 20.
				int historyIndex = this.valueBoxKey.IndexOfValue(text);
				if (historyIndex > 0)
				{
					this.valueBoxKey.Items.RemoveAt(historyIndex);
				}
				if (historyIndex != 0)
				{
					this.valueBoxKey.Items.Insert(0, text);
					if (this.valueBoxKey.Items.Count > 20)
					{
						int count = this.valueBoxKey.Items.Count - 20;
						this.valueBoxKey.Items.RemoveRange(20, count);
					}
				}
				this.UpdateKeyHistory();
				this.valueBoxKey.Value = text;
				this.dataGridViewParts.Focus();
				if (cleared)
				{
					this.Document.SetRedrawLayout();
					this.Document.RedrawShading();
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Acts only in connect-inspect mode. A row counts as selected when its own entity or its
		/// connect target is in the given keys. Colours and Selected are written only for rows
		/// whose state changes, and changed decides whether the document is redrawn.
		/// </summary>
		public void UpdateSelectedEntities(IEnumerable<EntityKey> entityKeys)
		{
			if (this.ConnectInspectMode)
			{
				this.init = true;
				bool scrollToSelection = true;
				bool changed = false;
				this.cacheSelectedRows.Clear();
				EntityKeySet entityKeySet = new EntityKeySet(entityKeys);
				foreach (DataGridViewRow dataGridViewRow in this.dataGridViewParts.Rows)
				{
					SearchItemOfConnectInspect searchItemOfConnectInspect = dataGridViewRow.Cells[1].Value as SearchItemOfConnectInspect;
					if (searchItemOfConnectInspect == null)
					{
						continue;
					}
					bool selected = entityKeySet.Contains(searchItemOfConnectInspect.ExternalID, searchItemOfConnectInspect.ID)
						|| entityKeySet.Contains(searchItemOfConnectInspect.ConnectTargetExternalID, searchItemOfConnectInspect.ConnectTargetID);
					if (selected != dataGridViewRow.Selected)
					{
						this.SetEntityFixColor(searchItemOfConnectInspect, selected);
						dataGridViewRow.Selected = selected;
						changed = true;
					}
					if (!selected)
					{
						continue;
					}
					this.cacheSelectedRows.Add(dataGridViewRow);
					if (dataGridViewRow.Displayed)
					{
						scrollToSelection = false;
					}
				}
				// Scrolls only when no selected row is on screen. For example, if rows 5 and 40
				// are selected and neither is displayed, row 5 becomes the first row shown,
				// because cacheSelectedRows follows grid order.
				if (scrollToSelection && this.cacheSelectedRows.Count >= 1)
				{
					this.dataGridViewParts.SetFirstDisplayedScrollingRowIndex(this.cacheSelectedRows[0].Index);
				}
				this.SetRubber(this.GetSelectedItems());
				if (changed)
				{
					this.Document.SetRedrawLayout();
					this.Document.RedrawShading();
				}
				this.init = false;
			}
		}
		/// <summary>
		/// Comparison items colour their before entities 1005 when selected and the visible type is
		/// Before or Both, and their after entities 1004 when selected and the type is After or
		/// Both; all other cases write 0. Connect-inspect items colour both the entity and its
		/// target 10 or 0, and any other item colours its own entity 10 or 0. Only comparison items
		/// pass true as the first flag.
		/// </summary>
		private void SetEntityFixColor(PartsSearchPanel.SearchItem item, [MarshalAs(UnmanagedType.U1)] bool sel)
		{
			if (typeof(PartsSearchPanel.SearchItemOfDrawingsComparison).IsInstanceOfType(item))
			{
				PartsSearchPanel.SearchItemOfDrawingsComparison searchItemOfDrawingsComparison = (PartsSearchPanel.SearchItemOfDrawingsComparison)((object)item);
				if (searchItemOfDrawingsComparison != null)
				{
					int showBefore;
					if (sel && (this.visibleComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Before || this.visibleComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Both))
					{
						showBefore = 1;
					}
					else
					{
						showBefore = 0;
					}
					bool highlightBefore = (byte)showBefore != 0;
					// For example, sel true with visibleComparisonType After gives 0 to every
					// before entity and 1004 to every after entity.
					foreach (UInt32PairList.Item entity in searchItemOfDrawingsComparison.BeforeEntityIDs.List)
					{
						int beforeColor = highlightBefore ? 1005 : 0;
						this.Document.SetEntityFixColor(entity.Key, entity.Value, (short)beforeColor, true, false, true);
					}
					int showAfter;
					if (sel && (this.visibleComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.After || this.visibleComparisonType == SearchItemOfDrawingsComparison.ComparisonTypes.Both))
					{
						showAfter = 1;
					}
					else
					{
						showAfter = 0;
					}
					bool highlightAfter = (byte)showAfter != 0;
					foreach (UInt32PairList.Item entity in searchItemOfDrawingsComparison.AfterEntityIDs.List)
					{
						int afterColor = highlightAfter ? 1004 : 0;
						this.Document.SetEntityFixColor(entity.Key, entity.Value, (short)afterColor, true, false, true);
					}
				}
			}
			else
			{
				if (typeof(PartsSearchPanel.SearchItemOfConnectInspect).IsInstanceOfType(item))
				{
					PartsSearchPanel.SearchItemOfConnectInspect searchItemOfConnectInspect = (PartsSearchPanel.SearchItemOfConnectInspect)((object)item);
					int color;
					if (!sel)
					{
						color = 0;
					}
					else
					{
						color = 10;
					}
					int fix = color;
					this.Document.SetEntityFixColor(searchItemOfConnectInspect.ExternalID, searchItemOfConnectInspect.ID, (short)fix, false, false, true);
					int targetColor;
					if (!sel)
					{
						targetColor = 0;
					}
					else
					{
						targetColor = 10;
					}
					int fix2 = targetColor;
					this.Document.SetEntityFixColor(searchItemOfConnectInspect.ConnectTargetExternalID, searchItemOfConnectInspect.ConnectTargetID, (short)fix2, false, false, true);
				}
				else
				{
					int color;
					if (!sel)
					{
						color = 0;
					}
					else
					{
						color = 10;
					}
					int fix3 = color;
					this.Document.SetEntityFixColor(item.ExternalID, item.ID, (short)fix3, false, false, true);
				}
			}
			GC.KeepAlive(this);
		}
		private void PartsSearchPanelSelectionChanged([MarshalAs(UnmanagedType.U1)] bool isCGSelectCenterItem)
		{
			ValleLia.Forms.Controls.DataGridView dataGridView = this.dataGridViewParts;
			bool deselected;
			// True when the previous selection had more rows than the current one; this later
			// picks the direction suffixes of the command.
			if (this.cacheSelectedRows.Count > dataGridView.SelectedRows.Count)
			{
				deselected = true;
			}
			else
			{
				deselected = false;
			}
			bool wasDeselected = deselected;
			// entityIDs collects the entities of comparison items from both the old and the new
			// selection, and is handed to the document in comparison mode.
			UInt32CollectionDictionary entityIDs = new UInt32CollectionDictionary();
			List<PartsSearchPanel.SearchItem> list = new List<PartsSearchPanel.SearchItem>();
			using (List<DataGridViewRow>.Enumerator enumerator = this.cacheSelectedRows.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PartsSearchPanel.SearchItem searchItem = enumerator.Current.Cells[1].Value as PartsSearchPanel.SearchItem;
					if (searchItem != null)
					{
						// Old rows are uncoloured before the new ones are coloured, so a row
						// selected both times ends up highlighted.
						this.SetEntityFixColor(searchItem, false);
						PartsSearchPanel.SearchItemOfDrawingsComparison searchItemOfDrawingsComparison = searchItem as PartsSearchPanel.SearchItemOfDrawingsComparison;
						if (searchItemOfDrawingsComparison != null)
						{
							entityIDs.AddRange(searchItemOfDrawingsComparison.GetAllEntityIDs());
						}
					}
				}
			}
			// The cache is rebuilt from the grid's current selection, so it holds the new rows
			// when this handler next runs.
			this.cacheSelectedRows.Clear();
			foreach (DataGridViewRow dataGridViewRow in dataGridView.SelectedRows)
			{
				this.cacheSelectedRows.Add(dataGridViewRow);
			}
			using (List<DataGridViewRow>.Enumerator enumerator3 = this.cacheSelectedRows.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					PartsSearchPanel.SearchItem searchItem2 = enumerator3.Current.Cells[1].Value as PartsSearchPanel.SearchItem;
					if (searchItem2 != null)
					{
						this.SetEntityFixColor(searchItem2, true);
						list.Add(searchItem2);
						PartsSearchPanel.SearchItemOfDrawingsComparison searchItemOfDrawingsComparison2 = searchItem2 as PartsSearchPanel.SearchItemOfDrawingsComparison;
						if (searchItemOfDrawingsComparison2 != null)
						{
							using (List<UInt32PairList.Item>.Enumerator enumerator4 = searchItemOfDrawingsComparison2.BeforeEntityIDs.List.GetEnumerator())
							{
								while (enumerator4.MoveNext())
								{
									UInt32PairList.Item current = enumerator4.Current;
									// An ID already present is removed and a missing one is added,
									// so IDs shared by the old and new selections drop out. For
									// example, old {A,B} and new {B,C} leave {A,C}.
									if (!entityIDs.Contains(current.Key, current.Value))
									{
										entityIDs.Add(current.Key, current.Value);
									}
									else
									{
										entityIDs.Remove(current.Key, current.Value);
									}
								}
							}
							using (List<UInt32PairList.Item>.Enumerator enumerator5 = searchItemOfDrawingsComparison2.AfterEntityIDs.List.GetEnumerator())
							{
								while (enumerator5.MoveNext())
								{
									UInt32PairList.Item current2 = enumerator5.Current;
									if (!entityIDs.Contains(current2.Key, current2.Value))
									{
										entityIDs.Add(current2.Key, current2.Value);
									}
									else
									{
										entityIDs.Remove(current2.Key, current2.Value);
									}
								}
							}
						}
					}
				}
			}
			this.SetRubber(list.ToArray());
			bool sceneMode = this.IsShadingSceneMode();
			bool outlineMode = this.IsShadingPartsOutlineMode();
			string text = "Cmd.Drawing.PartsSearch.Select";
			// In plain search mode the Viewport and Shading parts are added only for one selected
			// item with LayoutID 0, and only when neither the shading scene mode nor the parts
			// outline mode is on. In sleeve, fire-compartment and connect-inspect modes they are
			// added for any number of items, along with direction modifiers.
			if (!this.SleeveCheckMode && !this.FireCompartmentMode && !this.ConnectInspectMode)
			{
				if (list.Count == 1)
				{
					int onLayout;
					if (list[0].LayoutID == 0u)
					{
						onLayout = 0;
					}
					else
					{
						onLayout = 1;
					}
					if ((byte)onLayout == 0)
					{
						if (!sceneMode && !outlineMode)
						{
							if (Application.PartsSearchSettings.OnViewport)
							{
								text += "|Viewport";
							}
							if (Application.PartsSearchSettings.OnCG)
							{
								text += "|Shading";
							}
						}
					}
				}
			}
			else
			{
				// For example, with both settings on, a shrunk selection and no centre item, the
				// text becomes
				// "Cmd.Drawing.PartsSearch.Select|Viewport|Shading|ShadingNonChengeDirection".
				if (Application.PartsSearchSettings.OnViewport)
				{
					text += "|Viewport";
					if (!wasDeselected)
					{
						text += "|ViewportChengeDirection";
					}
				}
				if (Application.PartsSearchSettings.OnCG)
				{
					text += "|Shading";
					if (wasDeselected)
					{
						text += "|ShadingNonChengeDirection";
					}
					if (isCGSelectCenterItem)
					{
						text += "|ShadingSelectCenterItem";
					}
				}
			}
			// The grid is repainted before the command is dispatched.
			this.dataGridViewParts.Update();
			this.Document.OnCommand(text);
			if (list.Count == 1)
			{
				// The debug flag is set only around UpdateShadingEntity and is removed right after
				// it.
				if (Application.PartsSearchSettings.DebugOpacityEntity)
				{
					string debugFlagName = "ValleLia.Drawing.PartsSearchPanel.DebugCG";
					Application.DebugFlags.set_Flag(debugFlagName, true);
					this.Document.UpdateShadingEntity();
					string key = "ValleLia.Drawing.PartsSearchPanel.DebugCG";
					Application.DebugFlags.Remove(key);
				}
			}
			// Comparison mode passes the selected items and the collected entity IDs.
			if (this.DrawingsComperisonMode)
			{
				this.SetSelectEntities(list.ToArray());
				this.Document.SetUpdateDrawEntityByModelEntity(entityIDs);
			}
			this.Document.SetRedrawLayout();
			this.Document.RedrawShading();
			// With one item and OnMove on, the view goes to the centre of the item's box when the
			// item has LayoutID 0 or sits on the current layout. isModelView is true only for
			// LayoutID 0.
			if (list.Count == 1)
			{
				if (Application.PartsSearchSettings.OnMove)
				{
					int onLayout;
					if (list[0].LayoutID == 0u)
					{
						onLayout = 0;
					}
					else
					{
						onLayout = 1;
					}
					if ((byte)onLayout == 0 || list[0].LayoutID == this.Document.CurrentLayoutID)
					{
						int onLayoutView;
						if (list[0].LayoutID == 0u)
						{
							onLayoutView = 0;
						}
						else
						{
							onLayoutView = 1;
						}
						byte isModelView = (byte)((byte)onLayoutView == 0 ? 1 : 0);
						Point median = list[0].Box.Median;
						this.Document.LookAt(median, isModelView != 0, true);
						GC.KeepAlive(this);
						return;
					}
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Uses false for the centre-item flag, so the ShadingSelectCenterItem part is never added.
		/// </summary>
		private void PartsSearchPanelSelectionChanged()
		{
			this.PartsSearchPanelSelectionChanged(false);
		}
	}
}
