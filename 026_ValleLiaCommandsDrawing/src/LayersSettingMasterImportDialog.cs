using System;
using ValleLia.Tools;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Import from the master settings (the layer sets, purposes, parts sub-sets and custom pen
	/// patterns new drawings are made with): a set of the master is chosen; every setting of an
	/// overwritten layer is taken.
	/// </summary>
	public class LayersSettingMasterImportDialog : LayersSettingImportDialog
	{
		private LayerCreateItems layerCreateItems;

		public LayersSettingMasterImportDialog()
		{
			Text = "マスターからレイヤーの読み込み";
			foreach (var checkBox in new[] { colorCheckBox, widthCheckBox, patternCheckBox, cgColorCheckBox, purposeCheckBox, subSetCheckBox, groupCheckBox }) {
				checkBox.Visible = false;
			}
			deleteNoEntityCheckBox.Top = overWriteCheckBox.Bottom + 4;
		}

		/// <summary>Reads the master; false (with a message) when it holds no layer set.</summary>
		public bool Initialize()
		{
			var data = Application.LocalSettingsData.GetNewDocumentData(Application.SharingSettings.SharingModeDocument);
			layerCreateItems = data.LayerCreateItems;
			PurposeInfos = data.PurposeCreateItem.PurposeInfos ?? new PurposeInfos();
			PartsSubSetInfos = data.PartsSubSetCreateItem.PartsSubSetInfos ?? data.PurposeCreateItem.PartsSubSetInfos ?? new PartsSubSetInfos();
			CustomPatterns = data.CustomPatterns ?? new ValleLia.Tools.CustomPatterns();
			if (layerCreateItems == null || layerCreateItems.Items.Count == 0) {
				Application.MessageBox.ShowError("マスターにレイヤーセットがありません。", Text);
				return false;
			}
			SetLayers(layerCreateItems);
			return true;
		}

		private LayerCreateItem Selected
		{
			get { return SelectedLayerSetIndex >= 0 ? layerCreateItems.Items[SelectedLayerSetIndex] : null; }
		}

		public LayerInfos LayerInfos { get { return Selected != null ? Selected.LayerInfos : new LayerInfos(); } }
		public LayerGroups LayerGroups { get { return Selected != null ? Selected.LayerGroups : new LayerGroups(); } }
		public PurposeInfos PurposeInfos { get; private set; }
		public PartsSubSetInfos PartsSubSetInfos { get; private set; }
		public ValleLia.Tools.CustomPatterns CustomPatterns { get; private set; }
	}
}
