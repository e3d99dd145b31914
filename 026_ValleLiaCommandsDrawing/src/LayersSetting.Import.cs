using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The import side of the layers setting: layers (with their purposes, parts sub-sets, custom
	/// pen patterns and groups) read from a layer set file are merged into the drawing.
	/// </summary>
	public partial class LayersSetting
	{
		/// <summary>
		/// The older one-set layer file (.RebroLayer): its layers alone, chosen and applied through
		/// the same import dialog.
		/// </summary>
		private void Import(Stream stream)
		{
			var layerInfos = new LayerInfos();
			if (!layerInfos.Read(stream)) {
				return;
			}
			var item = new LayerCreateItem();
			item.Name = Path.GetFileNameWithoutExtension((stream as FileStream)?.Name ?? string.Empty);
			item.LayerInfos = layerInfos;
			item.LayerGroups = new LayerGroups();
			foreach (LayerInfo info in layerInfos.Infos.Values) {
				if (!string.IsNullOrEmpty(info.GroupName) && !item.LayerGroups.Contains(info.GroupName)) {
					item.LayerGroups.Add(info.GroupName, true);
				}
			}
			var items = new LayerCreateItems();
			items.Items.Add(item);
			var dialog = new LayersSettingImportDialog();
			dialog.SetLayers(items);
			if (ModalDialog.Show(dialog) != DialogResult.OK) {
				return;
			}
			this.Import(layerInfos, item.LayerGroups, new PurposeInfos(), new PartsSubSetInfos(), new ValleLia.Tools.CustomPatterns(),
				dialog.OverWrite, dialog.CheckedColor, dialog.CheckedWidth, dialog.CheckedPattern, dialog.CheckedCGColor,
				dialog.CheckedPurpose, dialog.CheckedSubSet, dialog.CheckedGroup, dialog.DeleteNoEnityLayer);
		}

		/// <summary>
		/// Merges layers into the drawing. A layer of the same name and file that the drawing
		/// already has keeps its settings unless overWrite is set, and then takes those the flags
		/// name; new layers are created whole. Purposes and parts sub-sets are matched by name
		/// (made when missing), custom pen patterns by name and pattern (added when missing), and
		/// groups are added to the dialog's. deleteNoEntityLayer then drops the layers no entity uses.
		/// </summary>
		private void Import(LayerInfos layerInfos, LayerGroups layerGroups, PurposeInfos purposeInfos, PartsSubSetInfos partsSubSetInfos,
			ValleLia.Tools.CustomPatterns customPatterns, bool overWrite, bool color, bool width, bool pattern, bool cgColor,
			bool purpose, bool subSet, bool group, bool deleteNoEntityLayer)
		{
			var patternNo = new Int16Dictionary();
			foreach (short no in customPatterns.Keys) {
				var item = customPatterns[no];
				short found = Patterns.CustomPatterns.Find(item.Name, item.Pattern);
				if (found == 0) {
					found = Patterns.CustomPatterns.Add(item.Name, item.Pattern);
				}
				patternNo[no] = found;
			}

			var subSetIDs = new Dictionary<string, uint>();
			var subSets = new Dictionary<string, PartsSubSet>();
			foreach (DbEntity entity in FindEntities(typeof(PartsSubSet))) {
				var existing = entity as PartsSubSet;
				if (existing != null && !subSets.ContainsKey(existing.Name)) {
					subSets[existing.Name] = existing;
				}
			}
			foreach (KeyValuePair<string, PartsSubSetInfo> pair in partsSubSetInfos.Infos) {
				PartsSubSet partsSubSet;
				if (!subSets.TryGetValue(pair.Key, out partsSubSet)) {
					partsSubSet = CreateEntity(typeof(PartsSubSet)) as PartsSubSet;
					partsSubSet.SetPartsSubSetInfo(pair.Value);
				}
				subSetIDs[pair.Key] = partsSubSet.ID;
			}

			var purposeIDs = new Dictionary<string, uint>();
			var purposes = new Dictionary<string, Purpose>();
			foreach (DbEntity entity in FindEntities(typeof(Purpose))) {
				var existing = entity as Purpose;
				if (existing != null && !purposes.ContainsKey(existing.Name)) {
					purposes[existing.Name] = existing;
				}
			}
			foreach (KeyValuePair<string, PurposeInfo> pair in purposeInfos.Infos) {
				Purpose newPurpose;
				if (!purposes.TryGetValue(pair.Key, out newPurpose)) {
					uint subSetID = 0;
					if (pair.Value.SubSetName != null) {
						subSetIDs.TryGetValue(pair.Value.SubSetName, out subSetID);
					}
					newPurpose = CreateEntity(typeof(Purpose)) as Purpose;
					newPurpose.SetPurposeInfo(pair.Value, subSetID);
					newPurpose.SinglePenPattern = MapPattern(patternNo, newPurpose.SinglePenPattern);
				}
				purposeIDs[pair.Key] = newPurpose.ID;
			}

			foreach (LayerInfo info in layerInfos.Infos.Values) {
				uint purposeID = 0, layerSubSetID = 0;
				if (info.PurposeName != null) {
					purposeIDs.TryGetValue(info.PurposeName, out purposeID);
				}
				if (info.PartsSubSetName != null) {
					subSetIDs.TryGetValue(info.PartsSubSetName, out layerSubSetID);
				}
				var layer = FindLayerEntity(info.Name, info.Filename) as ValleLia.Entities.Drawing.Layer;
				if (layer == null) {
					layer = CreateEntity(typeof(ValleLia.Entities.Drawing.Layer)) as ValleLia.Entities.Drawing.Layer;
					layer.SetLayerInfo(purposeID, layerSubSetID, info);
					layer.PenPattern = MapPattern(patternNo, layer.PenPattern);
					layer.SinglePenPattern = MapPattern(patternNo, layer.SinglePenPattern);
				}
				else if (overWrite) {
					if (color) {
						layer.PenColor = info.PenColor;
					}
					if (width) {
						layer.PenWidth = info.PenWidth;
						layer.SinglePenWidth = info.SinglePenWidth;
					}
					if (pattern) {
						layer.PenPattern = MapPattern(patternNo, info.PenPattern);
						layer.SinglePenPattern = MapPattern(patternNo, info.SinglePenPattern);
					}
					if (cgColor) {
						layer.CGColor = info.CgColor;
					}
					if (purpose) {
						layer.PurposeID = purposeID;
					}
					if (subSet) {
						layer.PartsSubSetID = layerSubSetID;
					}
					if (group) {
						layer.GroupName = info.GroupName;
					}
				}
			}

			if (layerGroups != null && dlg != null && dlg.LayerGroups != null) {
				foreach (LayerGroup layerGroup in layerGroups) {
					if (!dlg.LayerGroups.Contains(layerGroup.Name)) {
						dlg.LayerGroups.Add(layerGroup.Name, layerGroup.Visible);
					}
				}
			}

			if (deleteNoEntityLayer) {
				foreach (DbEntity entity in FindEntities(typeof(ValleLia.Entities.Drawing.Layer))) {
					searchID = entity.ID;
					if (FindEntities(new FindEntitiesCallback(FindEntitiesCallback3)).Count == 0) {
						entity.Delete();
					}
				}
			}
		}

		/// <summary>A custom pattern number of the file as the drawing numbers it; standard patterns stay.</summary>
		private static short MapPattern(Int16Dictionary patternNo, short no)
		{
			short mapped;
			if (ValleLia.Tools.CustomPatterns.IsCustomPattern(no) && patternNo.TryGetValue(no, out mapped)) {
				return mapped;
			}
			return no;
		}
	}
}
