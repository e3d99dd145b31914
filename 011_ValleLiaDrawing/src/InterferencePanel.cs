using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 干渉パネル: the list of the interferences found (number, the two elements with their layer
	/// and name, lack of separation, the crossing point). The interference entities fill it
	/// through SetListInterference.
	/// </summary>
	public class InterferencePanel : UserControl
	{
		/// <summary>
		/// One interference of the list.
		/// </summary>
		private class Item
		{
			public uint ID;
			public int No;
			public uint ExternalID1, EntityID1, ExternalID2, EntityID2;
			public string Layer1, Target1, Layer2, Target2;
			public InterferenceFilterCategory Category1, Category2;
			public bool IsLackOfSeparation;
			public ValleLia.Math.Point CrossPoint;
		}

		/// <summary>
		/// What the interference check takes as its targets.
		/// </summary>
		public enum TargetTypes
		{
			Layout,
			Viewport,
			Selection,
		}

		private readonly List<Item> items = new List<Item>();
		private readonly List<Item> excludes = new List<Item>();
		private readonly DataGridView listGridView;
		private readonly DataGridView excludeGridView;
		private readonly ComboBox targetComboBox;
		private readonly CheckBox viewFitCheckBox;
		private readonly CheckBox arroundViewCheckBox;
		private readonly Label workLabel;

		public InterferencePanel()
		{
			listGridView = CreateGridView();
			excludeGridView = CreateGridView();
			excludeGridView.Height = 120;
			excludeGridView.Dock = DockStyle.Bottom;
			targetComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
			targetComboBox.Items.AddRange(new object[] { "全体", "ビューポート", "選択" });
			targetComboBox.SelectedIndex = 0;
			viewFitCheckBox = new CheckBox { Dock = DockStyle.Top, Text = "選択時に画面に合わせる" };
			arroundViewCheckBox = new CheckBox { Dock = DockStyle.Top, Text = "選択時に周辺を表示" };
			workLabel = new Label { Dock = DockStyle.Top, Visible = false };
			Controls.Add(listGridView);
			Controls.Add(excludeGridView);
			Controls.Add(workLabel);
			Controls.Add(arroundViewCheckBox);
			Controls.Add(viewFitCheckBox);
			Controls.Add(targetComboBox);
		}

		private static DataGridView CreateGridView()
		{
			var gridView = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				ReadOnly = true,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			gridView.Columns.Add("No", "No");
			gridView.Columns.Add("Layer1", "レイヤー1");
			gridView.Columns.Add("Target1", "要素1");
			gridView.Columns.Add("Layer2", "レイヤー2");
			gridView.Columns.Add("Target2", "要素2");
			gridView.Columns.Add("Separation", "離隔不足");
			return gridView;
		}

		public int InterferenceCount => items.Count;

		/// <summary>
		/// The highest interference number given out so far (GetNewNoInterference counts on it).
		/// </summary>
		public int UsedInterferenceNo { get; set; }

		/// <summary>
		/// While true, SetListInterference and SetListExclude list nothing (a bulk edit lists
		/// afterwards).
		/// </summary>
		public bool StopSetList { get; set; }

		public TargetTypes TargetType
		{
			get => (TargetTypes)System.Math.Max(0, targetComboBox.SelectedIndex);
			set => targetComboBox.SelectedIndex = (int)value;
		}

		/// <summary>
		/// Whether the view is fitted to an interference chosen in the list.
		/// </summary>
		public bool IsSelectViewFit
		{
			get => viewFitCheckBox.Checked;
			set => viewFitCheckBox.Checked = value;
		}

		/// <summary>
		/// Whether the surroundings of an interference chosen in the list are shown.
		/// </summary>
		public bool IsSelectArroundView
		{
			get => arroundViewCheckBox.Checked;
			set => arroundViewCheckBox.Checked = value;
		}

		/// <summary>
		/// The next interference number.
		/// </summary>
		public int GetNewNoInterference() => ++UsedInterferenceNo;

		/// <summary>
		/// Brings the panel's controls up to date after the selection or the list changed: the
		/// selection options apply only while there is something in the lists, and the lists repaint.
		/// </summary>
		public void UpdateButton()
		{
			bool any = items.Count > 0 || excludes.Count > 0;
			viewFitCheckBox.Enabled = any;
			arroundViewCheckBox.Enabled = any;
			listGridView.Invalidate();
			excludeGridView.Invalidate();
		}

		/// <summary>
		/// The number for a new exclusion. An exclusion keeps the number of the interference it was
		/// (and gives it back when it is one again), so both draw on the same count.
		/// </summary>
		public int GetNewNoExclude() => GetNewNoInterference();

		/// <summary>
		/// Starts a check named work: the lists are not redrawn until UnsetBindingSource.
		/// </summary>
		public void SetBindingSource(string work)
		{
			workLabel.Text = work;
			workLabel.Visible = true;
			listGridView.SuspendLayout();
			excludeGridView.SuspendLayout();
		}

		/// <summary>
		/// Ends the check SetBindingSource started.
		/// </summary>
		public void UnsetBindingSource()
		{
			workLabel.Visible = false;
			listGridView.ResumeLayout();
			excludeGridView.ResumeLayout();
		}

		/// <summary>
		/// Adds an interference to the list, or with update replaces the one of the same ID. The
		/// amounts and the division flag belong to the interference entity and are not listed.
		/// </summary>
		public bool SetListInterference(bool update, uint id, int no, uint externalID1, uint entityID1, string layer1, string target1,
			uint externalID2, uint entityID2, string layer2, string target2, InterferenceFilterCategory category1, InterferenceFilterCategory category2,
			bool isLackOfSeparation, ValleLia.Math.Point crossPoint, bool amountEnable, int amountPlus, int amountMinus, bool sameDivision)
		{
			if (StopSetList)
			{
				return true;
			}
			var item = new Item
			{
				ID = id, No = no,
				ExternalID1 = externalID1, EntityID1 = entityID1, Layer1 = layer1, Target1 = target1,
				ExternalID2 = externalID2, EntityID2 = entityID2, Layer2 = layer2, Target2 = target2,
				Category1 = category1, Category2 = category2,
				IsLackOfSeparation = isLackOfSeparation, CrossPoint = crossPoint,
			};
			UsedInterferenceNo = System.Math.Max(UsedInterferenceNo, no);
			return SetItem(items, listGridView, item, update);
		}

		/// <summary>
		/// Adds an excluded pair to the exclude list, or with update replaces the one of the same ID.
		/// </summary>
		public bool SetListExclude(bool update, uint id, int no, uint externalID1, uint entityID1, string layer1, string target1,
			uint externalID2, uint entityID2, string layer2, string target2)
		{
			if (StopSetList)
			{
				return true;
			}
			var item = new Item
			{
				ID = id, No = no,
				ExternalID1 = externalID1, EntityID1 = entityID1, Layer1 = layer1, Target1 = target1,
				ExternalID2 = externalID2, EntityID2 = entityID2, Layer2 = layer2, Target2 = target2,
			};
			UsedInterferenceNo = System.Math.Max(UsedInterferenceNo, no);
			return SetItem(excludes, excludeGridView, item, update);
		}

		private static bool SetItem(List<Item> list, DataGridView gridView, Item item, bool update)
		{
			int index = list.FindIndex(i => i.ID == item.ID);
			if (index >= 0)
			{
				if (!update)
				{
					return false;
				}
				list[index] = item;
				SetRow(gridView.Rows[index], item);
			}
			else
			{
				list.Add(item);
				SetRow(gridView.Rows[gridView.Rows.Add()], item);
			}
			return true;
		}

		private static void SetRow(DataGridViewRow row, Item item)
		{
			row.SetValues(item.No, item.Layer1, item.Target1, item.Layer2, item.Target2, item.IsLackOfSeparation ? "○" : string.Empty);
			row.Tag = item;
		}

		private static bool IsPair(Item item, uint externalID1, uint entityID1, uint externalID2, uint entityID2)
		{
			return (item.ExternalID1 == externalID1 && item.EntityID1 == entityID1 && item.ExternalID2 == externalID2 && item.EntityID2 == entityID2)
				|| (item.ExternalID1 == externalID2 && item.EntityID1 == entityID2 && item.ExternalID2 == externalID1 && item.EntityID2 == entityID1);
		}

		private static void RemoveItems(List<Item> list, DataGridView gridView, Predicate<Item> match)
		{
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (match(list[i]))
				{
					list.RemoveAt(i);
					gridView.Rows.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Removes the interferences of the two elements (in either order) from the list.
		/// </summary>
		public void RemoveInterference(uint externalID1, uint entityID1, uint externalID2, uint entityID2)
		{
			RemoveItems(items, listGridView, i => IsPair(i, externalID1, entityID1, externalID2, entityID2));
		}

		/// <summary>
		/// Removes the excluded pair of the two elements (in either order) from the exclude list.
		/// </summary>
		public void RemoveExclude(uint externalID1, uint entityID1, uint externalID2, uint entityID2)
		{
			RemoveItems(excludes, excludeGridView, i => IsPair(i, externalID1, entityID1, externalID2, entityID2));
		}

		/// <summary>
		/// Orders the interference list by number (after a drawing is read).
		/// </summary>
		public void SortListInterferenceNo()
		{
			items.Sort((a, b) => a.No.CompareTo(b.No));
			listGridView.Rows.Clear();
			foreach (Item item in items)
			{
				SetRow(listGridView.Rows[listGridView.Rows.Add()], item);
			}
		}

		private static uint[] GetSelectedIDs(DataGridView gridView)
		{
			var ids = new List<uint>();
			foreach (DataGridViewRow row in gridView.SelectedRows)
			{
				if (row.Tag is Item item)
				{
					ids.Add(item.ID);
				}
			}
			ids.Sort();
			return ids.ToArray();
		}

		private static void SelectIDs(DataGridView gridView, ICollection<uint> ids)
		{
			gridView.ClearSelection();
			foreach (DataGridViewRow row in gridView.Rows)
			{
				if (row.Tag is Item item && ids.Contains(item.ID))
				{
					row.Selected = true;
				}
			}
		}

		/// <summary>
		/// The IDs of the interferences chosen in the list.
		/// </summary>
		public uint[] GetSelectIDInterference() => GetSelectedIDs(listGridView);

		/// <summary>
		/// The IDs of the excluded pairs chosen in the exclude list.
		/// </summary>
		public uint[] GetSelectIDExclude() => GetSelectedIDs(excludeGridView);

		/// <summary>
		/// Chooses the interferences of the IDs in the list (the ones selected in the drawing).
		/// </summary>
		public void SelectInterferenceList(ICollection<uint> ids) => SelectIDs(listGridView, ids);

		/// <summary>
		/// Chooses the excluded pairs of the IDs in the exclude list (the ones just excluded).
		/// </summary>
		public void SetSelectedExcludeItems(ICollection<uint> ids) => SelectIDs(excludeGridView, ids);

		/// <summary>
		/// The chosen interferences, each with whether its row is shown (true) or hidden.
		/// </summary>
		public Dictionary<uint, bool> GetInterferenceVisible()
		{
			var visible = new Dictionary<uint, bool>();
			foreach (DataGridViewRow row in listGridView.SelectedRows)
			{
				if (row.Tag is Item item)
				{
					visible[item.ID] = row.DefaultCellStyle.ForeColor != System.Drawing.SystemColors.GrayText;
					row.DefaultCellStyle.ForeColor = visible[item.ID] ? System.Drawing.SystemColors.GrayText : System.Drawing.Color.Empty;
				}
			}
			return visible;
		}

		/// <summary>
		/// The pairs of the exclude list.
		/// </summary>
		public List<ValleLia.Tools.EntityKeyPair> GetExcludeList()
		{
			return excludes.ConvertAll(i => new ValleLia.Tools.EntityKeyPair(i.ExternalID1, i.EntityID1, i.ExternalID2, i.EntityID2));
		}

		/// <summary>
		/// The pairs of the exclude list, for looking up (ContainsPair finds them either way round).
		/// </summary>
		public ValleLia.Tools.UInt32Collection4Keys GetCollectionExclude()
		{
			var collection = new ValleLia.Tools.UInt32Collection4Keys();
			foreach (Item item in excludes)
			{
				if (!collection.ContainsPair(item.ExternalID1, item.EntityID1, item.ExternalID2, item.EntityID2))
				{
					collection.Add(item.ExternalID1, item.EntityID1, item.ExternalID2, item.EntityID2);
				}
			}
			return collection;
		}

		/// <summary>
		/// The layers of the listed interferences, each once, in list order.
		/// </summary>
		public string[] GetLayerList()
		{
			var layers = new List<string>();
			foreach (Item item in items)
			{
				AddOnce(layers, item.Layer1);
				AddOnce(layers, item.Layer2);
			}
			return layers.ToArray();
		}

		/// <summary>
		/// The element names of the listed interferences, each once, in list order.
		/// </summary>
		public string[] GetNameList()
		{
			var names = new List<string>();
			foreach (Item item in items)
			{
				AddOnce(names, item.Target1);
				AddOnce(names, item.Target2);
			}
			return names.ToArray();
		}

		private static void AddOnce(List<string> list, string value)
		{
			if (!string.IsNullOrEmpty(value) && !list.Contains(value))
			{
				list.Add(value);
			}
		}
	}
}
