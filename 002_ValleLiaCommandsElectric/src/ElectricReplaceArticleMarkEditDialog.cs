/*
 * Shows a modal dialog where the user picks the replacement article mark for one source mark,
 * first choosing a group and then a mark within it. Each constructor stores the source mark, the
 * settings and a shared exchange dictionary keyed by source mark ID. SetComboBox then fills the
 * groups and selects one, and the selection-changed handler loads that group's marks. Pressing OK
 * writes the chosen mark back into the dictionary, so the caller reads the result from there. The
 * settings button also closes with OK but only sets SettingClicked.
 */
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	public class ElectricReplaceArticleMarkEditDialog : Form
	{
		private Button cancelButton;

		private Button okButton;

		private ArticleMarkComboBox markComboBox;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label labelWire;

		private ValleLia.Forms.Controls.ComboBoxWithUnit groupComboBox;

		private ValleLia.Forms.Controls.FlatButton flatButtonSetting;

		private System.ComponentModel.IContainer components = null;

		private int articleMarkWidth;

		private ValleLia.Tools.ArticleMarkInfo articleMarkInfo = null;

		private ValleLia.Tools.ArticleMarkSetting articleMarkSetting = null;

		private ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = null;

		private System.Collections.Generic.Dictionary<uint, ValleLia.Tools.ArticleMarkInfo> articleMarkExchange = null;

		private ValleLia.Tools.PatternsEx patterns = null;

		/// <summary>
		/// True when the dialog was closed through the settings button; that path also returns
		/// DialogResult.OK but leaves the exchange dictionary untouched, so callers must check this
		/// flag to tell the two outcomes apart.
		/// </summary>
		public bool SettingClicked = false;

		/// <summary>
		/// Reads the mark combo's current SelectedID, so the value reflects the live selection even
		/// if OK was never pressed.
		/// </summary>
		public ValleLia.Tools.ArticleMarkInfo ArticleMarkInfo
		{
			get
			{
				ArticleMarkComboBox articleMarkComboBox = this.markComboBox;
				ValleLia.Tools.ArticleMarkInfo result = this.articleMarkSetting.Infos[articleMarkComboBox.SelectedID];
				return result;
			}
		}

		/// <summary>
		/// Unlike the other constructor, this one skips DpiHelper.SetupDefaultFont and uses LeftTop
		/// alignment, then overrides the default selections with the given group and mark IDs.
		/// </summary>
		public ElectricReplaceArticleMarkEditDialog(ValleLia.Tools.ArticleMarkInfo articleMarkInfo, ValleLia.Tools.ArticleMarkSetting articleMarkSetting, ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting, ValleLia.Tools.PatternsEx patterns, System.Collections.Generic.Dictionary<uint, ValleLia.Tools.ArticleMarkInfo> articleMarkExchange, uint groupID, uint markID)
		{
			this.InitializeComponent();
			this.articleMarkWidth = 120;
			this.articleMarkInfo = articleMarkInfo;
			this.articleMarkSetting = articleMarkSetting;
			this.constructDivisionSetting = constructDivisionSetting;
			this.patterns = patterns;
			this.articleMarkExchange = articleMarkExchange;
			// These are set before SetComboBox, because selecting a group there loads the mark
			// list through groupComboBox_SelectedIndexChanged.
			this.markComboBox.ConstructDivisionSetting = constructDivisionSetting;
			this.markComboBox.Patterns = patterns;
			this.markComboBox.SetBaseAlignment(ValleLia.Drawing.Text.Alignment.LeftTop);
			this.SetComboBox();
			// If no group has groupID, the selection SetComboBox chose stays; if several match,
			// the last one wins. Each assignment fires the group handler, which reloads the mark
			// list, so markID must be applied afterwards.
			for (int i = 0; i < this.groupComboBox.Items.Count; i++)
			{
				ValleLia.Tools.ArticleMarkGroup articleMarkGroup = this.groupComboBox.Items[i] as ValleLia.Tools.ArticleMarkGroup;
				if (articleMarkGroup != null && articleMarkGroup.ID == groupID)
				{
					this.groupComboBox.SelectedIndex = i;
				}
			}
			this.markComboBox.SelectedID = markID;
		}

		public ElectricReplaceArticleMarkEditDialog(ValleLia.Tools.ArticleMarkInfo articleMarkInfo, ValleLia.Tools.ArticleMarkSetting articleMarkSetting, ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting, ValleLia.Tools.PatternsEx patterns, System.Collections.Generic.Dictionary<uint, ValleLia.Tools.ArticleMarkInfo> articleMarkExchange)
		{
			this.InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.articleMarkWidth = 120;
			this.articleMarkInfo = articleMarkInfo;
			this.articleMarkSetting = articleMarkSetting;
			this.constructDivisionSetting = constructDivisionSetting;
			this.patterns = patterns;
			this.articleMarkExchange = articleMarkExchange;
			this.markComboBox.ConstructDivisionSetting = constructDivisionSetting;
			this.markComboBox.Patterns = patterns;
			this.markComboBox.SetBaseAlignment(ValleLia.Drawing.Text.Alignment.Left);
			this.SetComboBox();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Electric.ElectricReplaceArticleMarkEditDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.labelWire = new System.Windows.Forms.Label();
			this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.markComboBox = new ValleLia.Commands.Electric.ArticleMarkComboBox();
			this.flatButtonSetting = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			resources.ApplyResources(this.labelWire, "labelWire");
			this.labelWire.Name = "labelWire";
			this.labelWire.Paint += new System.Windows.Forms.PaintEventHandler(this.labelWire_Paint);
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.DropDownHeight = 300;
			this.groupComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.groupComboBox_SelectedIndexChanged);
			resources.ApplyResources(this.markComboBox, "markComboBox");
			this.markComboBox.ItemMarkWidth = 120;
			this.markComboBox.Name = "markComboBox";
			resources.ApplyResources(this.flatButtonSetting, "flatButtonSetting");
			this.flatButtonSetting.FlatStyle = false;
			this.flatButtonSetting.Name = "flatButtonSetting";
			this.flatButtonSetting.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.flatButtonSetting.ButtonClick += new System.EventHandler(this.flatButtonSetting_ButtonClick);
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.flatButtonSetting);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.labelWire);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.markComboBox);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ElectricReplaceArticleMarkEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}

		private void SetComboBox()
		{
			// This is the current replacement mapped to the source ID, not the source mark itself;
			// the indexer throws KeyNotFoundException if the source ID has no entry.
			ValleLia.Tools.ArticleMarkInfo articleMarkInfo = this.articleMarkExchange[this.articleMarkInfo.ID];
			System.Collections.Generic.List<ValleLia.Tools.ArticleMarkGroup> groupList = this.articleMarkSetting.GetGroupList();
			this.groupComboBox.Items.Clear();
			foreach (ValleLia.Tools.ArticleMarkGroup current in groupList)
			{
				// Groups with an empty Order are never offered.
				if (current.Order.Count > 0)
				{
					this.groupComboBox.Items.Add(current);
				}
			}
			// With no qualifying group nothing is selected, and the mark combo is never loaded.
			if (this.groupComboBox.Items.Count > 0)
			{
				bool groupFound = false;
				for (int i = 0; i < this.groupComboBox.Items.Count; i++)
				{
					ValleLia.Tools.ArticleMarkGroup articleMarkGroup = this.groupComboBox.Items[i] as ValleLia.Tools.ArticleMarkGroup;
					if (articleMarkInfo != null && articleMarkGroup != null && articleMarkGroup.ID == articleMarkInfo.GroupID)
					{
						this.groupComboBox.SelectedIndex = i;
						groupFound = true;
					}
				}
				// Falls back to the first group when the mapped mark is null or its group is not
				// listed.
				if (!groupFound)
				{
					this.groupComboBox.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Draws the source mark, not its replacement, into the label's clip rectangle.
		/// </summary>
		private void labelWire_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Rectangle clipRectangle = e.ClipRectangle;
			// Values of 65536 or more carry a flag passed as the last drawing argument; the
			// remainder indexes patterns. For example, 65539 gives flag true and pattern 3.
			uint num = this.articleMarkInfo.ConstructionID;
			bool flag = false;
			if (num >= 65536)
			{
				flag = true;
				num -= 65536;
			}
			System.Drawing.Color backColor = this.labelWire.BackColor;
			System.Drawing.Color foreColor = this.labelWire.ForeColor;
			ValleLia.Forms.ControlPaint.DrawArticleMarkItem(e.Graphics, this.articleMarkInfo, "Tahoma", "LeftTop", this.patterns[(int)num], clipRectangle, foreColor, backColor, flag);
		}

		private void groupComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Re-selects the mapped mark in the new group's list; if it is not there,
			// SelectedIndex is -1 and the first mark is chosen instead.
			ValleLia.Tools.ArticleMarkInfo articleMarkInfo = this.articleMarkExchange[this.articleMarkInfo.ID];
			if (this.groupComboBox.SelectedItem is ValleLia.Tools.ArticleMarkGroup articleMarkGroup)
			{
				ValleLia.Tools.ArticleMarkSetting articleMarkSetting = this.articleMarkSetting;
				this.markComboBox.ArticleMarkInfoList = articleMarkSetting.GetInfoList(articleMarkGroup.ID);
				this.markComboBox.SelectedArticleMarkInfo = articleMarkInfo;
				if (this.markComboBox.SelectedIndex == -1)
				{
					this.markComboBox.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Runs before the form closes with the OK result set on the button. Overwriting the entry
		/// for the source ID is the dialog's only output on this path.
		/// </summary>
		private void okButton_Click(object sender, System.EventArgs e)
		{
			ArticleMarkComboBox articleMarkComboBox = this.markComboBox;
			ValleLia.Tools.ArticleMarkSetting articleMarkSetting = this.articleMarkSetting;
			ValleLia.Tools.ArticleMarkInfo articleMarkInfo = this.articleMarkInfo;
			this.articleMarkExchange[articleMarkInfo.ID] = articleMarkSetting.Infos[articleMarkComboBox.SelectedID];
		}

		private void flatButtonSetting_ButtonClick(object sender, System.EventArgs e)
		{
			// Without any construction division infos, an error is shown and the dialog stays
			// open.
			if (this.constructDivisionSetting.Infos.Count == 0)
			{
				ValleLia.Application.MessageBox.ShowError("Cannot set number of articles symbol because installation method is not set. ", "Setting of the number of the articles symbol");
				return;
			}
			this.SettingClicked = true;
			// Setting DialogResult closes the modal form, bypassing okButton_Click.
			base.DialogResult = System.Windows.Forms.DialogResult.OK;
		}
	}
}
