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

		private readonly List<Item> items = new List<Item>();
		private readonly DataGridView listGridView;

		public InterferencePanel()
		{
			listGridView = new DataGridView
			{
				Dock = DockStyle.Fill,
				AllowUserToAddRows = false,
				AllowUserToDeleteRows = false,
				ReadOnly = true,
				RowHeadersVisible = false,
				SelectionMode = DataGridViewSelectionMode.FullRowSelect,
				AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
			};
			listGridView.Columns.Add("No", "No");
			listGridView.Columns.Add("Layer1", "レイヤー1");
			listGridView.Columns.Add("Target1", "要素1");
			listGridView.Columns.Add("Layer2", "レイヤー2");
			listGridView.Columns.Add("Target2", "要素2");
			listGridView.Columns.Add("Separation", "離隔不足");
			Controls.Add(listGridView);
		}

		public int InterferenceCount => items.Count;

		/// <summary>
		/// Adds an interference to the list, or with update replaces the one of the same ID. The
		/// amounts and the division flag belong to the interference entity and are not listed.
		/// </summary>
		public bool SetListInterference(bool update, uint id, int no, uint externalID1, uint entityID1, string layer1, string target1,
			uint externalID2, uint entityID2, string layer2, string target2, InterferenceFilterCategory category1, InterferenceFilterCategory category2,
			bool isLackOfSeparation, ValleLia.Math.Point crossPoint, bool amountEnable, int amountPlus, int amountMinus, bool sameDivision)
		{
			var item = new Item
			{
				ID = id, No = no,
				ExternalID1 = externalID1, EntityID1 = entityID1, Layer1 = layer1, Target1 = target1,
				ExternalID2 = externalID2, EntityID2 = entityID2, Layer2 = layer2, Target2 = target2,
				Category1 = category1, Category2 = category2,
				IsLackOfSeparation = isLackOfSeparation, CrossPoint = crossPoint,
			};
			int index = items.FindIndex(i => i.ID == id);
			if (index >= 0)
			{
				if (!update)
				{
					return false;
				}
				items[index] = item;
				SetRow(listGridView.Rows[index], item);
			}
			else
			{
				items.Add(item);
				SetRow(listGridView.Rows[listGridView.Rows.Add()], item);
			}
			return true;
		}

		private static void SetRow(DataGridViewRow row, Item item)
		{
			row.SetValues(item.No, item.Layer1, item.Target1, item.Layer2, item.Target2, item.IsLackOfSeparation ? "○" : string.Empty);
			row.Tag = item;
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
