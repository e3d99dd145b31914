using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Lists the article marks of the replaced wires, each with the mark it is replaced by (the shared
	/// exchange map, keyed by the original mark's ID). A double click, or the edit button, opens
	/// ElectricReplaceArticleMarkEditDialog on a row. When that dialog's settings button is pressed this
	/// dialog closes with OK and SettingClicked set; the caller edits the mark settings and shows it again,
	/// and the edit dialog is then opened again on the same row (SetShowEditDialog).
	/// </summary>
	public class ElectricReplaceArticleMarkDialog : Form
	{
		private ListView markListView;
		private ColumnHeader originalColumn;
		private ColumnHeader replacedColumn;
		private Button editButton;
		private Button okButton;
		private Button cancelButton;

		private List<ValleLia.Tools.ArticleMarkInfo> articleMarkInfos;
		private ValleLia.Tools.ArticleMarkSetting articleMarkSetting;
		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting;
		private ValleLia.Tools.PatternsEx patterns;
		private Dictionary<uint, ValleLia.Tools.ArticleMarkInfo> articleMarkExchange;

		// The row whose edit dialog asked for the settings, and the mark picked there.
		private int editIndex = -1;
		private uint editGroupID;
		private uint editMarkID;
		// Set by SetShowEditDialog: the edit dialog opens on this row when the dialog is shown again.
		private int showEditIndex = -1;
		private uint showEditMarkID;

		public bool SettingClicked = false;

		public ElectricReplaceArticleMarkDialog(List<ValleLia.Tools.ArticleMarkInfo> articleMarkInfos, ValleLia.Tools.ArticleMarkSetting articleMarkSetting, ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting, ValleLia.Tools.PatternsEx patterns, Dictionary<uint, ValleLia.Tools.ArticleMarkInfo> articleMarkExchange)
		{
			this.InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.articleMarkInfos = articleMarkInfos;
			this.articleMarkSetting = articleMarkSetting;
			this.constructDivisionSetting = constructDivisionSetting;
			this.patterns = patterns;
			this.articleMarkExchange = articleMarkExchange;
			this.UpdateList();
		}

		/// <summary>The row, and the group and mark chosen in its edit dialog, when the settings button closed it.</summary>
		public void GetEditArticleID(ref int selectIndex, ref uint groupID, ref uint markID)
		{
			selectIndex = this.editIndex;
			groupID = this.editGroupID;
			markID = this.editMarkID;
		}

		/// <summary>The edited mark settings: the replacements that no longer exist in them fall back to their originals.</summary>
		public void SetArticleMarkSetting(ValleLia.Tools.ArticleMarkSetting articleMarkSetting)
		{
			this.articleMarkSetting = articleMarkSetting;
			foreach (ValleLia.Tools.ArticleMarkInfo info in this.articleMarkInfos)
			{
				ValleLia.Tools.ArticleMarkInfo replaced;
				if (this.articleMarkExchange.TryGetValue(info.ID, out replaced) && replaced != null)
				{
					this.articleMarkExchange[info.ID] = articleMarkSetting.Infos.Contains(replaced.ID) ? articleMarkSetting.Infos[replaced.ID] : info;
				}
			}
			this.UpdateList();
		}

		public void SetShowEditDialog(int selectIndex, uint markID)
		{
			this.showEditIndex = selectIndex;
			this.showEditMarkID = markID;
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			if (this.showEditIndex >= 0 && this.showEditIndex < this.articleMarkInfos.Count)
			{
				int index = this.showEditIndex;
				uint markID = this.showEditMarkID;
				this.showEditIndex = -1;
				uint groupID = this.articleMarkSetting.Infos.Contains(markID) ? this.articleMarkSetting.Infos[markID].GroupID : 0;
				this.ShowEditDialog(index, new ElectricReplaceArticleMarkEditDialog(this.articleMarkInfos[index], this.articleMarkSetting, this.constructDivisionSetting, this.patterns, this.articleMarkExchange, groupID, markID));
			}
		}

		private void UpdateList()
		{
			int selected = this.markListView.SelectedIndices.Count > 0 ? this.markListView.SelectedIndices[0] : 0;
			this.markListView.BeginUpdate();
			this.markListView.Items.Clear();
			foreach (ValleLia.Tools.ArticleMarkInfo info in this.articleMarkInfos)
			{
				ValleLia.Tools.ArticleMarkInfo replaced;
				this.articleMarkExchange.TryGetValue(info.ID, out replaced);
				ListViewItem item = new ListViewItem(info.Name);
				item.SubItems.Add(replaced != null ? replaced.Name : "");
				this.markListView.Items.Add(item);
			}
			if (selected < this.markListView.Items.Count)
			{
				this.markListView.Items[selected].Selected = true;
			}
			this.markListView.EndUpdate();
			this.editButton.Enabled = this.markListView.Items.Count > 0;
		}

		private void EditSelected()
		{
			if (this.markListView.SelectedIndices.Count == 0)
			{
				return;
			}
			int index = this.markListView.SelectedIndices[0];
			this.ShowEditDialog(index, new ElectricReplaceArticleMarkEditDialog(this.articleMarkInfos[index], this.articleMarkSetting, this.constructDivisionSetting, this.patterns, this.articleMarkExchange));
		}

		private void ShowEditDialog(int index, ElectricReplaceArticleMarkEditDialog dialog)
		{
			using (dialog)
			{
				if (Application.ModalDialog.Show(dialog, this) != DialogResult.OK)
				{
					return;
				}
				if (dialog.SettingClicked)
				{
					// The mark settings are edited by the command: this dialog closes and is shown again.
					ValleLia.Tools.ArticleMarkInfo picked = dialog.ArticleMarkInfo;
					this.editIndex = index;
					this.editGroupID = picked != null ? picked.GroupID : 0;
					this.editMarkID = picked != null ? picked.ID : 0;
					this.SettingClicked = true;
					this.DialogResult = DialogResult.OK;
					return;
				}
			}
			this.UpdateList();
		}

		private void InitializeComponent()
		{
			this.markListView = new ListView();
			this.originalColumn = new ColumnHeader();
			this.replacedColumn = new ColumnHeader();
			this.editButton = new Button();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			this.originalColumn.Text = "Number of articles symbol";
			this.originalColumn.Width = 180;
			this.replacedColumn.Text = "Replaced by";
			this.replacedColumn.Width = 180;
			this.markListView.Columns.AddRange(new ColumnHeader[] { this.originalColumn, this.replacedColumn });
			this.markListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.markListView.FullRowSelect = true;
			this.markListView.HideSelection = false;
			this.markListView.MultiSelect = false;
			this.markListView.View = View.Details;
			this.markListView.Location = new System.Drawing.Point(12, 12);
			this.markListView.Size = new System.Drawing.Size(376, 220);
			this.markListView.Name = "markListView";
			this.markListView.DoubleClick += delegate { this.EditSelected(); };
			this.editButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.editButton.Location = new System.Drawing.Point(12, 242);
			this.editButton.Size = new System.Drawing.Size(90, 25);
			this.editButton.Text = "Edit...";
			this.editButton.Name = "editButton";
			this.editButton.Click += delegate { this.EditSelected(); };
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(212, 242);
			this.okButton.Size = new System.Drawing.Size(85, 25);
			this.okButton.Text = "OK";
			this.okButton.Name = "okButton";
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(303, 242);
			this.cancelButton.Size = new System.Drawing.Size(85, 25);
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Name = "cancelButton";
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(400, 279);
			this.Controls.AddRange(new Control[] { this.markListView, this.editButton, this.okButton, this.cancelButton });
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Name = "ElectricReplaceArticleMarkDialog";
			this.Text = "Number of articles symbol";
			this.ResumeLayout(false);
		}
	}
}
