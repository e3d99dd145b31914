/*
 * Lists a drawing's layer entities in a checked list, sorted by file and name, and reports the
 * checked ones by ID along with the chosen group mode. Setting Layers or SelectedLayerIDs rebuilds
 * the whole list each time, so when both are set the list reflects whichever was assigned last
 * together with the other's current value. listedIDs runs parallel to the list items, which is how
 * OutputLayerIDs turns checked rows back into IDs. OK refuses an empty choice and, when
 * SaveFileDialog is set, closes only after a file is picked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;
using static ValleLia.Application;
using MessageBox = ValleLia.Application.MessageBox;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// Chooses the layers written to a layer set file (the selected ones are checked at first)
	/// and whether all layer groups or only the groups of those layers go with them. OK asks for
	/// the file through SaveFileDialog; the dialog closes with OK only when a file was chosen.
	/// </summary>
	public class LayersSettingExportDialog : Form
	{
		private CheckedListBox checkedListBoxLayers;
		private RadioButton radioButtonAllGroups;
		private RadioButton radioButtonUsedGroups;
		private Button buttonCheckAll;
		private Button buttonUncheckAll;
		private Button okButton;
		private Button cancelButton;
		/// <summary>
		/// Layer IDs in the same order as the list items; FillList clears and fills both together,
		/// and OutputLayerIDs depends on that index match.
		/// </summary>
		private List<uint> listedIDs = new List<uint>();
		private DbEntities layers;
		private UInt32Collection selectedLayerIDs;

		/// <summary>
		/// When null, OK closes the dialog without asking for a file.
		/// </summary>
		public SaveFileDialog SaveFileDialog;

		public LayersSettingExportDialog()
		{
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.checkedListBoxLayers = new CheckedListBox();
			this.radioButtonAllGroups = new RadioButton();
			this.radioButtonUsedGroups = new RadioButton();
			this.buttonCheckAll = new Button();
			this.buttonUncheckAll = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.checkedListBoxLayers.Location = new Point(12, 12);
			this.checkedListBoxLayers.Size = new Size(336, 260);
			this.checkedListBoxLayers.CheckOnClick = true;
			this.buttonCheckAll.Location = new Point(12, 278);
			this.buttonCheckAll.Size = new Size(100, 24);
			this.buttonCheckAll.Text = "すべて選択";
			this.buttonCheckAll.Click += (s, e) => SetAllChecked(true);
			this.buttonUncheckAll.Location = new Point(118, 278);
			this.buttonUncheckAll.Size = new Size(100, 24);
			this.buttonUncheckAll.Text = "すべて解除";
			this.buttonUncheckAll.Click += (s, e) => SetAllChecked(false);
			this.radioButtonAllGroups.Location = new Point(12, 308);
			this.radioButtonAllGroups.Size = new Size(336, 22);
			this.radioButtonAllGroups.Text = "すべてのレイヤーグループを保存する";
			this.radioButtonAllGroups.Checked = true;
			this.radioButtonUsedGroups.Location = new Point(12, 332);
			this.radioButtonUsedGroups.Size = new Size(336, 22);
			this.radioButtonUsedGroups.Text = "保存するレイヤーのグループだけを保存する";
			this.okButton.Location = new Point(192, 364);
			this.okButton.Size = new Size(75, 24);
			this.okButton.Text = "OK";
			this.okButton.Click += new EventHandler(this.okButton_Click);
			this.cancelButton.Location = new Point(273, 364);
			this.cancelButton.Size = new Size(75, 24);
			this.cancelButton.Text = "キャンセル";
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(360, 400);
			this.Controls.Add(this.checkedListBoxLayers);
			this.Controls.Add(this.buttonCheckAll);
			this.Controls.Add(this.buttonUncheckAll);
			this.Controls.Add(this.radioButtonAllGroups);
			this.Controls.Add(this.radioButtonUsedGroups);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "LayersSettingExportDialog";
			this.Text = "レイヤーセットの保存";
			this.ResumeLayout(false);
		}

		// The drawing's layer entities, listed by file and name.
		public DbEntities Layers
		{
			get { return layers; }
			set
			{
				layers = value;
				FillList();
			}
		}

		public UInt32Collection SelectedLayerIDs
		{
			get { return selectedLayerIDs; }
			set
			{
				selectedLayerIDs = value;
				FillList();
			}
		}

		// 0: all layer groups, 1: only the groups of the written layers.
		public int ExportMode
		{
			// Only the all-groups button is read, so any state where it is unchecked counts as 1.
			get { return radioButtonAllGroups.Checked ? 0 : 1; }
		}

		public UInt32Collection OutputLayerIDs
		{
			get
			{
				UInt32Collection ids = new UInt32Collection();
				// Each checked row index is looked up in listedIDs, so the IDs come out in the
				// sorted list order, not the drawing's order.
				foreach (int index in checkedListBoxLayers.CheckedIndices)
				{
					ids.Add(listedIDs[index]);
				}
				return ids;
			}
		}

		private void FillList()
		{
			checkedListBoxLayers.Items.Clear();
			listedIDs.Clear();
			if (layers == null)
			{
				return;
			}
			List<ValleLia.Entities.Drawing.Layer> list = new List<ValleLia.Entities.Drawing.Layer>();
			// Entities that are not layers are skipped.
			foreach (DbEntity entity in layers.Values)
			{
				ValleLia.Entities.Drawing.Layer layer = entity as ValleLia.Entities.Drawing.Layer;
				if (layer != null)
				{
					list.Add(layer);
				}
			}
			// Keys are compared ordinally by character code; a null Filename counts as empty, so
			// that layer's key is a backslash followed by its name.
			list.Sort((a, b) => string.Compare((a.Filename ?? "") + "\\" + a.Name, (b.Filename ?? "") + "\\" + b.Name, StringComparison.Ordinal));
			foreach (ValleLia.Entities.Drawing.Layer layer in list)
			{
				// A layer "Wall" in file "base" shows as "base\Wall", and one without a file shows
				// as just "Wall".
				string text = string.IsNullOrEmpty(layer.Filename) ? layer.Name : layer.Filename + "\\" + layer.Name;
				// With no selection given, every layer is written.
				bool check = selectedLayerIDs == null || selectedLayerIDs.Count == 0 || selectedLayerIDs.Contains(layer.ID);
				checkedListBoxLayers.Items.Add(text, check);
				listedIDs.Add(layer.ID);
			}
		}

		private void SetAllChecked(bool value)
		{
			for (int i = 0; i < checkedListBoxLayers.Items.Count; i++)
			{
				checkedListBoxLayers.SetItemChecked(i, value);
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// At least one layer must be checked before a file is asked for.
			if (checkedListBoxLayers.CheckedIndices.Count == 0)
			{
				MessageBox.ShowWarning("保存するレイヤーを選択してください。", Text);
				return;
			}
			// Returning without setting DialogResult keeps the dialog open after the file dialog
			// is cancelled.
			if (SaveFileDialog != null && SaveFileDialog.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
