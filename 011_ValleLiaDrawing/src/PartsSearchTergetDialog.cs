using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Forms.Controls.PartsSearchTarget;
using ValleLia.Tools;
using StringCollection = ValleLia.Tools.StringCollection;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 検索対象の設定: a drop-down tree of the floors, layers and element categories a search (or
	/// a comparison, a data link, a property import, a room's equipment...) looks at; an
	/// unchecked item goes into the Disable lists of the target, the form a DataLinkTarget keeps
	/// them in (floor names, "externalID.layerID" layer keys, the first two levels of the
	/// FullKey of the element types). The target given is edited in place when the drop-down
	/// closes (deactivation, Enter or Escape); DialogClosed follows.
	/// </summary>
	public class PartsSearchTergetDialog : Form
	{
		private const string FloorRootKey = "\u0001Floor";
		private const string LayerRootKey = "\u0001Layer";

		private readonly Document document;
		private readonly PartsSearchTargetWithLabel targetControl;
		private readonly CheckBox externalCheckBox;
		private readonly StringCollection disableFloor;
		private readonly StringCollection disableLayer;
		private readonly StringCollection disableEntity;
		private readonly Action<bool> setExternal;
		private bool closed;

		/// <summary>
		/// The parts search's own targets (keyword search and drawings comparison), kept for the
		/// session.
		/// </summary>
		private static readonly DataLinkTarget partsSearchTarget = new DataLinkTarget();
		private static readonly DataLinkTarget drawingsComparisonTarget = new DataLinkTarget();
		private static readonly DataLinkTarget markerTarget = new DataLinkTarget();

		/// <summary>
		/// The target of the parts search panel: the keyword search's, or with
		/// drawingsComparison the drawings comparison's.
		/// </summary>
		public static DataLinkTarget GetPartsSearchTarget(bool drawingsComparison) => drawingsComparison ? drawingsComparisonTarget : partsSearchTarget;

		/// <summary>
		/// The target of the marker bulk placement.
		/// </summary>
		public static DataLinkTarget MarkerTarget => markerTarget;

		private PartsSearchTergetDialog(Document document, string label, StringCollection disableFloor, StringCollection disableLayer,
			StringCollection disableEntity, bool canZone, bool? isExternal, Action<bool> setExternal)
		{
			this.document = document;
			this.disableFloor = disableFloor;
			this.disableLayer = disableLayer;
			this.disableEntity = disableEntity;
			this.setExternal = setExternal;

			targetControl = new PartsSearchTargetWithLabel { Dock = DockStyle.Fill, LabelText = label };
			Controls.Add(targetControl);
			externalCheckBox = new CheckBox { Dock = DockStyle.Bottom, Text = "外部参照図面を対象に含む", Visible = isExternal.HasValue, Checked = isExternal ?? false };
			externalCheckBox.CheckedChanged += (sender, e) => External_CheckedChanged?.Invoke(this, e);
			Controls.Add(externalCheckBox);

			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			KeyPreview = true;
			StartPosition = FormStartPosition.Manual;
			Size = new Size(ValleLia.Application.DpiHelper.ToDevice(280), ValleLia.Application.DpiHelper.ToDevice(400));
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			FillTree(canZone);
		}

		/// <summary>
		/// The parts search's target: with fromPanel the keyword search of the panel, and with
		/// drawingsComparison the drawings comparison's (the comparison dialog passes false, true).
		/// </summary>
		public PartsSearchTergetDialog(Document document, bool fromPanel, bool drawingsComparison)
			: this(document, drawingsComparison ? LanguageText.PartsSearchTergetDialog.label2 : LanguageText.PartsSearchTergetDialog.label1,
				GetPartsSearchTarget(drawingsComparison).DisableFloor, GetPartsSearchTarget(drawingsComparison).DisableLayer,
				GetPartsSearchTarget(drawingsComparison).DisableEntity, true, GetPartsSearchTarget(drawingsComparison).IsExternal,
				value => GetPartsSearchTarget(drawingsComparison).IsExternal = value)
		{
		}

		/// <summary>
		/// The search range of a data link: a copy of target is edited, DataLinkTarget gives it
		/// after DialogClosed. canSelectExternal offers the external reference drawings.
		/// </summary>
		public PartsSearchTergetDialog(Document document, DataLinkTarget target, bool canSelectExternal)
			: this(document, target.Clone(), canSelectExternal, 0)
		{
		}

		private PartsSearchTergetDialog(Document document, DataLinkTarget copy, bool canSelectExternal, int unused)
			: this(document, LanguageText.PartsSearchTergetDialog.DataLink.Text01, copy.DisableFloor, copy.DisableLayer, copy.DisableEntity,
				true, canSelectExternal ? copy.IsExternal : (bool?)null, value => copy.IsExternal = value)
		{
			DataLinkTarget = copy;
		}

		/// <summary>
		/// The equipment a room specification collects; target is edited in place. autoCollect
		/// (the automatic collection chosen) offers the external reference drawings.
		/// </summary>
		public PartsSearchTergetDialog(Document document, RoomSpecificationEquipmentTarget target, bool autoCollect)
			: this(document, LanguageText.PartsSearchTergetDialog.EntityTree.Text01, target.DisableFloor, target.DisableLayer, target.DisableEntity,
				false, autoCollect ? target.IsExternal : (bool?)null, value => target.IsExternal = value)
		{
		}

		/// <summary>
		/// The element types of a property import (propertyImport) or of an external property
		/// reference; disableEntities is edited in place. canZone lists the zones too.
		/// </summary>
		public PartsSearchTergetDialog(Document document, StringCollection disableEntities, bool propertyImport, bool canZone)
			: this(document, propertyImport ? LanguageText.PartsSearchTergetDialog.PropertyImport.Text01 : LanguageText.PartsSearchTergetDialog.ExternalProperty.Text01,
				null, null, disableEntities, canZone, null, null)
		{
		}

		/// <summary>
		/// The target of the marker bulk placement (MarkerTarget), with the external reference
		/// drawings choice that raises External_CheckedChanged.
		/// </summary>
		public PartsSearchTergetDialog(Document document)
			: this(document, LanguageText.PartsSearchTergetDialog.label1, markerTarget.DisableFloor, markerTarget.DisableLayer,
				markerTarget.DisableEntity, true, markerTarget.IsExternal, value => markerTarget.IsExternal = value)
		{
		}

		/// <summary>
		/// The data link target edited (the data link form of the dialog), null otherwise.
		/// </summary>
		public DataLinkTarget DataLinkTarget { get; }

		/// <summary>
		/// Whether the external reference drawings are chosen.
		/// </summary>
		public bool IsExternal => externalCheckBox.Checked;

		/// <summary>
		/// Raised after the choice was written back, when the drop-down closes.
		/// </summary>
		public event EventHandler DialogClosed;

		/// <summary>
		/// Raised when the external reference drawings choice changes.
		/// </summary>
		public event EventHandler External_CheckedChanged;

		private ThreeStateCheckTreeView TreeView => targetControl.TreeView;

		/// <summary>
		/// The element types (the first two FullKey levels) that have no parts code, so they are
		/// never targets of a parts property: the texts, measures, images, drawn shapes, charts
		/// and the architecture, with the ones GetOutOfEntityTreeForProperty gives.
		/// </summary>
		public static StringCollection GetOutOfPartsCodeEntityTreeForProperty(Document document)
		{
			return GetCategoryKeys(info => IsOutOfEntityTree(info.CategoryType)
				|| info.CategoryType == EntityInfo.CategoryTypes.Architecture
				|| info.CategoryType == EntityInfo.CategoryTypes.Chart
				|| info.CategoryType == EntityInfo.CategoryTypes.UnitChartShape);
		}

		/// <summary>
		/// The element types (the first two FullKey levels) that do not belong to parts and carry
		/// no properties: texts, measures, images, 2D/3D shapes and interim elements.
		/// </summary>
		public static StringCollection GetOutOfEntityTreeForProperty()
		{
			return GetCategoryKeys(info => IsOutOfEntityTree(info.CategoryType));
		}

		private static bool IsOutOfEntityTree(EntityInfo.CategoryTypes type)
		{
			return type == EntityInfo.CategoryTypes.Text || type == EntityInfo.CategoryTypes.Measure
				|| type == EntityInfo.CategoryTypes.Image || type == EntityInfo.CategoryTypes.General2D
				|| type == EntityInfo.CategoryTypes.General3D || type == EntityInfo.CategoryTypes.Interim;
		}

		private static StringCollection GetCategoryKeys(Predicate<EntityInfo> match)
		{
			var keys = new StringCollection();
			EntityInfos infos = ValleLia.Application.EntityInfos;
			if (infos == null)
			{
				return keys;
			}
			foreach (EntityInfo info in infos.Values)
			{
				string[] parts = info.FullKey.Split('.');
				if (info.NotUse || parts.Length < 2 || !match(info))
				{
					continue;
				}
				AddOnce(keys, parts[0] + "." + parts[1]);
			}
			return keys;
		}

		private static void AddOnce(StringCollection collection, string value)
		{
			if (!collection.Contains(value))
			{
				collection.Add(value);
			}
		}

		/// <summary>
		/// The element categories of the tree: the first two FullKey levels of the types in use
		/// (single-line symbols are left out) under the target categories, in template order.
		/// </summary>
		private static List<KeyValuePair<string, List<string>>> GetEntityCategories(bool canZone)
		{
			var categories = new List<KeyValuePair<string, List<string>>>();
			EntityInfos infos = ValleLia.Application.EntityInfos;
			if (infos == null)
			{
				return categories;
			}
			var sorted = new List<EntityInfo>(infos.Values);
			sorted.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));
			foreach (EntityInfo info in sorted)
			{
				string[] parts = info.FullKey.Split('.');
				if (parts.Length < 2 || info.NotUse || info.ID.StartsWith("Facility.SingleLine.", StringComparison.Ordinal)
					|| !DataLinkTarget.IsTargetCategory(parts[0]) || (!canZone && parts[0] == "ゾーン"))
				{
					continue;
				}
				int index = categories.FindIndex(c => c.Key == parts[0]);
				if (index < 0)
				{
					categories.Add(new KeyValuePair<string, List<string>>(parts[0], new List<string>()));
					index = categories.Count - 1;
				}
				string key = parts[0] + "." + parts[1];
				if (!categories[index].Value.Contains(key))
				{
					categories[index].Value.Add(key);
				}
			}
			return categories;
		}

		private TreeNode AddNode(TreeNodeCollection nodes, string text, string key, bool @checked)
		{
			TreeNode node = nodes.Add(key, text);
			node.Tag = key;
			TreeView.SetCheckBox(node, @checked);
			return node;
		}

		private void FillTree(bool canZone)
		{
			TreeView.BeginUpdate();
			TreeView.Nodes.Clear();
			if (disableFloor != null && document != null)
			{
				TreeNode root = AddNode(TreeView.Nodes, "フロア", FloorRootKey, true);
				foreach (string floor in document.GetFloorNames(false, 0))
				{
					AddNode(root.Nodes, floor, floor, !disableFloor.Contains(floor));
				}
				TreeView.SetCheckBoxByChild(root);
			}
			if (disableLayer != null && document?.Layers != null)
			{
				TreeNode root = AddNode(TreeView.Nodes, "レイヤー", LayerRootKey, true);
				foreach (Layer layer in document.Layers.LayerCollection)
				{
					string key = "0." + layer.ID;
					AddNode(root.Nodes, layer.Name, key, !disableLayer.Contains(key));
				}
				TreeView.SetCheckBoxByChild(root);
			}
			foreach (KeyValuePair<string, List<string>> category in GetEntityCategories(canZone))
			{
				bool topDisabled = disableEntity.Contains(category.Key);
				TreeNode root = AddNode(TreeView.Nodes, category.Key, category.Key, !topDisabled);
				foreach (string key in category.Value)
				{
					AddNode(root.Nodes, key.Substring(category.Key.Length + 1), key, !topDisabled && !disableEntity.Contains(key));
				}
				TreeView.SetCheckBoxByChild(root);
			}
			TreeView.EndUpdate();
		}

		/// <summary>
		/// Writes the unchecked items into the Disable lists; entries the tree does not show are
		/// kept.
		/// </summary>
		private void WriteBack()
		{
			foreach (TreeNode root in TreeView.Nodes)
			{
				string rootKey = (string)root.Tag;
				StringCollection target = rootKey == FloorRootKey ? disableFloor : rootKey == LayerRootKey ? disableLayer : disableEntity;
				bool isCategory = target == disableEntity;
				if (isCategory)
				{
					target.Remove(rootKey);
				}
				bool allUnchecked = root.Nodes.Count > 0;
				foreach (TreeNode node in root.Nodes)
				{
					string key = (string)node.Tag;
					target.Remove(key);
					if (TreeView.IsCheckBoxChecked(node))
					{
						allUnchecked = false;
					}
					else
					{
						target.Add(key);
					}
				}
				if (isCategory && (allUnchecked || (root.Nodes.Count == 0 && !TreeView.IsCheckBoxChecked(root))))
				{
					target.Add(rootKey);
				}
			}
			setExternal?.Invoke(externalCheckBox.Checked);
		}

		private void CloseDropDown()
		{
			if (closed)
			{
				return;
			}
			closed = true;
			WriteBack();
			Close();
			DialogClosed?.Invoke(this, EventArgs.Empty);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			CloseDropDown();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				CloseDropDown();
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);
			if (!closed)
			{
				closed = true;
				WriteBack();
				DialogClosed?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
