/*
 * Lists GUIDs that more than one element in the active drawing's database shares. Check runs on
 * load and from the recheck button: it clears the list, finds the active Document, calls the
 * static FindDuplicates, and adds one row per element, so a GUID held by three elements takes
 * three rows. The label then says that no drawing is open, that there are no duplicates, or how
 * many GUIDs repeat.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;

namespace ValleLia.Commands.Debug
{
	/// <summary>
	/// アクティブな図面の要素の GUID の重複を一覧するダイアログ
	/// </summary>
	public class GuidCheckerDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView listViewDuplicates;
		private System.Windows.Forms.ColumnHeader columnHeaderGuid;
		private System.Windows.Forms.ColumnHeader columnHeaderID;
		private System.Windows.Forms.ColumnHeader columnHeaderEntityType;
		private System.Windows.Forms.Label labelResult;
		private System.Windows.Forms.Button checkButton;
		private System.Windows.Forms.Button closeButton;
		private System.ComponentModel.Container components = null;

		public GuidCheckerDialog()
		{
			InitializeComponent();

			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.listViewDuplicates = new System.Windows.Forms.ListView();
			this.columnHeaderGuid = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderID = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderEntityType = new System.Windows.Forms.ColumnHeader();
			this.labelResult = new System.Windows.Forms.Label();
			this.checkButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listViewDuplicates
			// 
			this.listViewDuplicates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewDuplicates.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeaderGuid,
				this.columnHeaderID,
				this.columnHeaderEntityType});
			this.listViewDuplicates.FullRowSelect = true;
			this.listViewDuplicates.GridLines = true;
			this.listViewDuplicates.HideSelection = false;
			this.listViewDuplicates.Location = new System.Drawing.Point(12, 36);
			this.listViewDuplicates.Name = "listViewDuplicates";
			this.listViewDuplicates.Size = new System.Drawing.Size(560, 280);
			this.listViewDuplicates.TabIndex = 1;
			this.listViewDuplicates.UseCompatibleStateImageBehavior = false;
			this.listViewDuplicates.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderGuid
			// 
			this.columnHeaderGuid.Text = "GUID";
			this.columnHeaderGuid.Width = 260;
			// 
			// columnHeaderID
			// 
			this.columnHeaderID.Text = "ID";
			this.columnHeaderID.Width = 80;
			// 
			// columnHeaderEntityType
			// 
			this.columnHeaderEntityType.Text = "要素の種類";
			this.columnHeaderEntityType.Width = 200;
			// 
			// labelResult
			// 
			this.labelResult.Location = new System.Drawing.Point(12, 12);
			this.labelResult.Name = "labelResult";
			this.labelResult.Size = new System.Drawing.Size(560, 18);
			this.labelResult.TabIndex = 0;
			// 
			// checkButton
			// 
			this.checkButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.checkButton.Location = new System.Drawing.Point(416, 326);
			this.checkButton.Name = "checkButton";
			this.checkButton.Size = new System.Drawing.Size(75, 25);
			this.checkButton.TabIndex = 2;
			this.checkButton.Text = "再チェック";
			this.checkButton.UseVisualStyleBackColor = true;
			this.checkButton.Click += new System.EventHandler(this.CheckButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.closeButton.Location = new System.Drawing.Point(497, 326);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 25);
			this.closeButton.TabIndex = 3;
			this.closeButton.Text = "閉じる";
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// GuidCheckerDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(584, 363);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.checkButton);
			this.Controls.Add(this.labelResult);
			this.Controls.Add(this.listViewDuplicates);
			this.MinimizeBox = false;
			this.Name = "GuidCheckerDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GUIDの重複チェック";
			this.Load += new System.EventHandler(this.GuidCheckerDialog_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// データベースの要素を GUID ごとに集めます。2 つ以上の要素が持つ GUID だけを、
		/// 最初に現れた順に返します。GUID が空の要素は数えません。
		/// </summary>
		public static List<KeyValuePair<string, List<DbEntity>>> FindDuplicates(Database database)
		{
			// The order list keeps GUIDs in the order they first appear, because Dictionary
			// enumeration order is not guaranteed; results therefore follow the database's entity
			// order.
			var order = new List<string>();
			var dic = new Dictionary<string, List<DbEntity>>();
			foreach (DbEntity entity in database.Entities)
			{
				if (string.IsNullOrEmpty(entity.GUID))
				{
					continue;
				}
				List<DbEntity> list;
				if (!dic.TryGetValue(entity.GUID, out list))
				{
					list = new List<DbEntity>();
					dic.Add(entity.GUID, list);
					order.Add(entity.GUID);
				}
				list.Add(entity);
			}

			var result = new List<KeyValuePair<string, List<DbEntity>>>();
			foreach (string guid in order)
			{
				// For example, elements with GUIDs A, B, A give A:[e1,e3] and B:[e2], and only A
				// is returned.
				if (dic[guid].Count >= 2)
				{
					result.Add(new KeyValuePair<string, List<DbEntity>>(guid, dic[guid]));
				}
			}
			return result;
		}

		/// <summary>
		/// アクティブな図面の要素をチェックして一覧を作り直します。
		/// </summary>
		private void Check()
		{
			// Clearing first means that the early return for a missing drawing leaves an empty
			// list instead of stale rows.
			this.listViewDuplicates.Items.Clear();

			// MainForm may be null, or the active document may not be a Document; both cases lead
			// to the message below.
			var document = ValleLia.Application.MainForm != null ? ValleLia.Application.MainForm.GetActiveDocument() as Document : null;
			if (document == null || document.Database == null)
			{
				this.labelResult.Text = "図面が開かれていません。";
				return;
			}

			var duplicates = FindDuplicates(document.Database);

			// BeginUpdate and EndUpdate stop repainting while the rows are added.
			this.listViewDuplicates.BeginUpdate();
			foreach (var duplicate in duplicates)
			{
				foreach (DbEntity entity in duplicate.Value)
				{
					var item = new ListViewItem(duplicate.Key);
					item.SubItems.Add(entity.ID.ToString());
					item.SubItems.Add(entity.EntityType);
					this.listViewDuplicates.Items.Add(item);
				}
			}
			this.listViewDuplicates.EndUpdate();

			// The count is of GUIDs, not of rows.
			this.labelResult.Text = duplicates.Count == 0
				? "GUID の重複はありません。"
				: string.Format("{0} 個の GUID が重複しています。", duplicates.Count);
		}

		private void GuidCheckerDialog_Load(object sender, EventArgs e)
		{
			Check();
		}

		private void CheckButton_Click(object sender, EventArgs e)
		{
			Check();
		}
	}
}
