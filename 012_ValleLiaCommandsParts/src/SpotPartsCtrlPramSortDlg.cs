/*
 * Lets the user reorder the items stored as parametric values of a parts folder. Load lists each
 * item's name with its original index. The list box moves rows with the up and down buttons or by
 * drag and drop. On OK, the closing handler rewrites the ID, Name and IDBase values in the new
 * order. Arg and PartsFolder must be set before the dialog is shown.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts {

	public class SpotPartsCtrlPramSortDlg : System.Windows.Forms.Form {
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.Container components;

		public SpotPartsCommandArg Arg;
		public PartsFolder		   PartsFolder;
		private ValleLia.Forms.Controls.ListBox listBoxPartsItem;
		private ValleLia.Forms.Controls.FlatButton buttonItemDown;
		private ValleLia.Forms.Controls.FlatButton buttonItemUp;

		public SpotPartsCtrlPramSortDlg() {
			try {
				InitializeComponent();
				// InitializeComponent sets no border, so the resizable border is applied here
				// afterwards.
				this.FormBorderStyle = FormBorderStyle.Sizable;

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.buttonItemUp.Image		= ValleLia.Application.SmallImages["ArrowUp"];
				this.buttonItemDown.Image	= ValleLia.Application.SmallImages["ArrowDown"];
			}
			catch {
				Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try {
				if(disposing)
				{
					components?.Dispose();
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsCtrlPramSortDlg));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.listBoxPartsItem = new ValleLia.Forms.Controls.ListBox();
			this.buttonItemDown = new ValleLia.Forms.Controls.FlatButton();
			this.buttonItemUp = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			//
			// buttonCancel
			//
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			//
			// buttonOK
			//
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			//
			// listBoxPartsItem
			//
			resources.ApplyResources(this.listBoxPartsItem, "listBoxPartsItem");
			this.listBoxPartsItem.EnabledRowsMoveInsertByDragDrop = true;
			this.listBoxPartsItem.Name = "listBoxPartsItem";
			this.listBoxPartsItem.RowsDownButton = this.buttonItemDown;
			this.listBoxPartsItem.RowsUpButton = this.buttonItemUp;
			this.listBoxPartsItem.SelectedIndexChanged += new System.EventHandler(this.listBoxPartsItem_SelectedIndexChanged);
			//
			// buttonItemDown
			//
			resources.ApplyResources(this.buttonItemDown, "buttonItemDown");
			this.buttonItemDown.ButtonImageKey = "ArrowDown";
			this.buttonItemDown.FlatStyle = false;
			this.buttonItemDown.Name = "buttonItemDown";
			this.buttonItemDown.ShowImage = true;
			this.buttonItemDown.ShowText = false;
			//
			// buttonItemUp
			//
			resources.ApplyResources(this.buttonItemUp, "buttonItemUp");
			this.buttonItemUp.ButtonImageKey = "ArrowUp";
			this.buttonItemUp.FlatStyle = false;
			this.buttonItemUp.Name = "buttonItemUp";
			this.buttonItemUp.ShowImage = true;
			this.buttonItemUp.ShowText = false;
			//
			// SpotPartsCtrlPramSortDlg
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonItemDown);
			this.Controls.Add(this.buttonItemUp);
			this.Controls.Add(this.listBoxPartsItem);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SpotPartsCtrlPramSortDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SpotPartsCtrlPramSortDlg_FormClosing);
			this.Load += new System.EventHandler(this.SpotPartsCtrlPramSortDlg_Load);
			this.ResumeLayout(false);

		}

		private void SpotPartsCtrlPramSortDlg_Load(object sender, System.EventArgs e)
		{
			int			count = Arg.GetParametricValue(PartsFolder.FolderFullID, "Count",	0);

			for(int i = 0; i < count; i ++) {
				string name  = Arg.GetParametricValue(PartsFolder.FolderFullID, "Name." + i, "");
				int	   index = i;
				// The item value keeps the original index as text, so the closing handler can find
				// the entry's stored values after rows are moved.
				this.listBoxPartsItem.Items.Add(new ValueListItem(name, index.ToString()));
			}

			if (count > 0 ) {
				this.listBoxPartsItem.SelectedIndex = 0;
			}
		}

		private void SpotPartsCtrlPramSortDlg_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			if ( this.DialogResult == DialogResult.OK ) {
				List<string> id_list		= new List<string>();
				List<string> name_list		= new List<string>();
				List<string> id_base_list	= new List<string>();

				for(int i = 0; i < this.listBoxPartsItem.Items.Count; i ++) {
					// All values are read by original index before any is written, because writing
					// in place would overwrite entries not yet read. Example: a new order of [2,
					// 0, 1] puts old entry 2's ID, Name and IDBase in slot 0.
					int old = ValleLia.Math.StringConvert.ToInt32((this.listBoxPartsItem.Items[i] as ValueListItem).Value);

					id_list		.Add(Arg.GetParametricValue(PartsFolder.FolderFullID, "ID."	    + old, ""));
					name_list	.Add(Arg.GetParametricValue(PartsFolder.FolderFullID, "Name."	+ old, ""));
					id_base_list.Add(Arg.GetParametricValue(PartsFolder.FolderFullID, "IDBase." + old, ""));
				}

				for(int i = 0; i < this.listBoxPartsItem.Items.Count; i ++) {
					Arg.SetParametricValue(PartsFolder.FolderFullID, "ID."	    + i, id_list[i]);
					Arg.SetParametricValue(PartsFolder.FolderFullID, "Name."	+ i, name_list[i]);
					Arg.SetParametricValue(PartsFolder.FolderFullID, "IDBase."	+ i, id_base_list[i]);
				}
			}
		}

		private void listBoxPartsItem_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = this.listBoxPartsItem.SelectedIndex;
			// Up needs a row above the selection and Down needs a row below it. With nothing
			// selected (-1), both are disabled. Example: with 3 rows, index 2 leaves only Up
			// enabled.
			this.buttonItemUp.Enabled = ( 0 < index );
			this.buttonItemDown.Enabled = ( 0 <= index && index + 1 < this.listBoxPartsItem.Items.Count );
		}
	}
}
