/*
 * Copies the chosen drawing layers into the shared master settings, either as a new layer set with
 * the typed name or over an existing set with that name. Initialize must run first and return
 * true. It fetches the master data into the master field and lists the existing set names.
 * OkButton_Click and ToMasterPattern both depend on that field. On OK, each chosen layer's info,
 * its group, its purpose, and the parts sub-sets of both the layer and the purpose are written
 * into the master. Custom pen pattern numbers are renumbered for the master, and then the master
 * is stored and saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Export of the chosen layers to the master settings (what new drawings are made with): as a
	/// new layer set of the given name, or over a set of the master of that name, with their
	/// purposes, parts sub-sets and custom pen patterns. OK writes the master.
	/// </summary>
	public class LayersSettingMasterExportDialog : Form
	{
		/// <summary>
		/// The box uses the default editable style, so the user can pick an existing set name or
		/// type a new one.
		/// </summary>
		private ComboBox nameComboBox = new ComboBox();
		private Button okButton = new Button();
		private Button cancelButton = new Button();
		/// <summary>
		/// Only Initialize sets this field, and the OK handler and pattern renumbering read it.
		/// </summary>
		private Application.SharingDocumentData master;

		/// <summary>
		/// The caller fills these inputs before Initialize. SelectedLayerIDs and Layers are
		/// required. When any of the others is null, purposes or sub-sets are skipped, groups
		/// default to visible, and pattern numbers pass through unchanged.
		/// </summary>
		public DbEntities PartsSubSets { get; set; }
		public DbEntities Purposes { get; set; }
		public DbEntities Layers { get; set; }
		public UInt32Collection SelectedLayerIDs { get; set; }
		public LayerGroups LayerGroups { get; set; }
		public ValleLia.Tools.CustomPatterns CustomPatterns { get; set; }

		public LayersSettingMasterExportDialog()
		{
			Text = "マスターへレイヤーの書き出し";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 80);
			var label = new Label();
			label.Text = "レイヤーセット名";
			label.SetBounds(12, 15, 100, 20);
			nameComboBox.SetBounds(116, 12, 192, 22);
			okButton.Text = "OK";
			okButton.SetBounds(122, 46, 90, 26);
			cancelButton.Text = "キャンセル";
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.SetBounds(218, 46, 90, 26);
			Controls.AddRange(new Control[] { label, nameComboBox, okButton, cancelButton });
			AcceptButton = okButton;
			CancelButton = cancelButton;
			// The OK button has no DialogResult of its own, so the dialog stays open until
			// OkButton_Click sets one.
			okButton.Click += OkButton_Click;
		}

		/// <summary>Reads the master's set names; false when no layer is chosen.</summary>
		public bool Initialize()
		{
			if (SelectedLayerIDs == null || SelectedLayerIDs.Count == 0 || Layers == null) {
				return false;
			}
			master = Application.LocalSettingsData.GetSharingDocumentData(Application.SharingSettings.SharingModeDocument);
			// A set without a name is listed as an empty string.
			foreach (LayerCreateItem item in master.LayerCreateItems.Items) {
				nameComboBox.Items.Add(item.Name ?? string.Empty);
			}
			return true;
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			string name = nameComboBox.Text.Trim();
			// A blank name does nothing, and the dialog stays open.
			if (name.Length == 0) {
				return;
			}
			// The trimmed name must match exactly and case-sensitively; for example, "Set1 "
			// selects the set "Set1".
			var item = master.LayerCreateItems.Items.Find(i => i.Name == name);
			if (item == null) {
				item = new LayerCreateItem();
				item.Name = name;
				master.LayerCreateItems.Items.Add(item);
			}
			// An existing set's layers and groups are replaced rather than merged. Purposes and
			// sub-sets are master-wide and are added or overwritten by name below.
			item.LayerInfos = new LayerInfos();
			item.LayerGroups = new LayerGroups();
			var purposeInfos = master.PurposeCreateItem.PurposeInfos;
			var subSetInfos = master.PartsSubSetCreateItem.PartsSubSetInfos;
			foreach (uint id in SelectedLayerIDs) {
				// IDs not found in Layers, or not belonging to a Layer, are skipped.
				var layer = Layers.Find(id) as ValleLia.Entities.Drawing.Layer;
				if (layer == null) {
					continue;
				}
				LayerInfo info = layer.GetLayerInfo();
				info.PenPattern = ToMasterPattern(info.PenPattern);
				info.SinglePenPattern = ToMasterPattern(info.SinglePenPattern);
				// Layers are keyed by KeyName, so a later layer with the same key overwrites an
				// earlier one.
				item.LayerInfos.Infos[info.KeyName] = info;
				if (!string.IsNullOrEmpty(info.GroupName) && !item.LayerGroups.Contains(info.GroupName)) {
					// A group's visibility is taken from the drawing's groups, and a group is
					// visible when none are given.
					item.LayerGroups.Add(info.GroupName, LayerGroups == null || LayerGroups.IsVisible(info.GroupName));
				}
				var purpose = Purposes != null ? Purposes.Find(layer.PurposeID) as Purpose : null;
				if (purpose != null && purposeInfos != null) {
					var purposeInfo = purpose.GetPurposeInfo();
					purposeInfo.SinglePenPattern = ToMasterPattern(purposeInfo.SinglePenPattern);
					purposeInfos.Infos[purpose.Name] = purposeInfo;
				}
				// Both the layer's sub-set and its purpose's sub-set are exported; ID 0 is tried
				// when the layer has no purpose.
				foreach (uint subSetID in new[] { layer.PartsSubSetID, purpose != null ? purpose.SubSetID : 0u }) {
					var subSet = PartsSubSets != null ? PartsSubSets.Find(subSetID) as PartsSubSet : null;
					if (subSet != null && subSetInfos != null) {
						subSetInfos.Infos[subSet.Name] = subSet.GetPartsSubSetInfo();
					}
				}
			}
			// The master is written back before it is saved, and setting DialogResult then closes
			// the dialog.
			Application.LocalSettingsData.SetSharingDocumentData(master, Application.SharingSettings.SharingModeDocument);
			Application.LocalSettingsData.Save();
			DialogResult = DialogResult.OK;
		}

		/// <summary>A custom pen pattern of the drawing as the master numbers it (added there when missing).</summary>
		private short ToMasterPattern(short no)
		{
			// Non-custom numbers, and custom numbers the drawing does not define, are returned
			// unchanged.
			if (!ValleLia.Tools.CustomPatterns.IsCustomPattern(no) || CustomPatterns == null || !CustomPatterns.Contains(no)) {
				return no;
			}
			var item = CustomPatterns[no];
			short found = master.CustomPatterns.Find(item.Name, item.Pattern);
			// A result of 0 from Find is taken to mean no match. A pattern with the same name and
			// shape reuses the master's number; otherwise it is added, and the new number is used.
			return found != 0 ? found : master.CustomPatterns.Add(item.Name, item.Pattern);
		}
	}
}
