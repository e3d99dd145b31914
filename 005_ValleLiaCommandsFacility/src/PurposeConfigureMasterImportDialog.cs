/*
 * Implements two pieces of the facility commands. The first is a dialog that loads purpose data
 * (purpose infos, parts subsets and custom patterns) from the local data folder or from the shared
 * document folder, and lists the purposes grouped by category for import. Radio buttons switch the
 * source. The dialog keeps the data set it is leaving in backup fields, so switching back can swap
 * the sets without reading the disk again. The second is a command that clears purpose marks from
 * selected single lines and resets the mark points on the routes those lines lie on.
 */
namespace ValleLia.Commands.Facility
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Windows.Forms;
	using ValleLia.Tools;
	using Application = ValleLia.Application;
	using ValleLia.Forms;
	using ValleLia.Databases;
	using ValleLia.Math;
    using ValleLia.Entities.Facility;
    using Container = System.ComponentModel.Container;

	/// <summary>
	/// Callers construct the dialog and then call Initialize, which loads the files for the source
	/// chosen in the constructor. After OK they read PurposeInfos, PurposeOrder, PartsSubSetInfos,
	/// CustomPatterns and OverWrite.
	/// </summary>
	public class PurposeConfigureMasterImportDialog	: Form
	{
		Button cancelButton;
		Button okButton;
		CheckBox checkBoxOverWrite;
		ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
		RadioButton radioButtonDataLocal;
		RadioButton radioButtonDataSharing;
		PictureBox pictureBox1;
		System.Windows.Forms.Label label1;
		ListView listView1;
		ColumnHeader columnHeader1;
        private ValleLia.Forms.Controls.Label labelSharingPath;
		private Container components = null;

		private PurposeCreateItem purposeCreateItem;
		private PartsSubSetInfos partsSubSetInfos;
		private CustomPatterns customPatterns;
		/// <summary>
		/// The three back fields hold the data set of the source not currently selected. They stay
		/// null until the first switch, and they are reset to null when a load fails.
		/// </summary>
		private PurposeCreateItem backPurposeCreateItem;
		private PartsSubSetInfos backPartsSubSetInfos;
		private CustomPatterns backCustomPatterns;
		/// <summary>
		/// Records which source the current data was loaded from. The change handler compares it
		/// with the radio state, so only a real switch reloads the data; the extra event from the
		/// radio button being unchecked does nothing.
		/// </summary>
		bool sharingModeNewDocument = false;

		public PurposeConfigureMasterImportDialog()
		{

			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelperSetup();

			// When no sharing document is selected, the source choice panel is hidden. The form
			// shrinks by the panel's minimum size plus the splitter width, so no blank band is
			// left.
			if (!Application.SharingSettings.SelectedSharingDocument) {
				splitContainerSharing.Panel1Collapsed = true;
				this.Height = this.Height - splitContainerSharing.Panel1MinSize - splitContainerSharing.SplitterWidth;
			}

			labelSharingPath.PathEllipsis = true;
			labelSharingPath.Text = Application.SharingSettings.PathDocument;
			labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;
			purposeCreateItem = new PurposeCreateItem();
			partsSubSetInfos = new PartsSubSetInfos();
			customPatterns = new CustomPatterns();

			// The field is set before the property. This way the CheckedChanged event raised by
			// the assignment sees no change and does not load anything. The exception is an
			// unavailable shared folder, where the handler falls back to local mode.
			sharingModeNewDocument = (Application.SharingSettings.SharingModeDocument ? true : false);
			SharingModeChecked = sharingModeNewDocument;
			okButton.Focus();
		}

		void DpiHelperSetup()
		{
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PurposeConfigureMasterImportDialog));
			this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
			this.labelSharingPath = new ValleLia.Forms.Controls.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.radioButtonDataLocal = new System.Windows.Forms.RadioButton();
			this.radioButtonDataSharing = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxOverWrite = new System.Windows.Forms.CheckBox();
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).BeginInit();
			this.splitContainerSharing.Panel1.SuspendLayout();
			this.splitContainerSharing.Panel2.SuspendLayout();
			this.splitContainerSharing.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// splitContainerSharing
			// 
			resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
			this.splitContainerSharing.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainerSharing.Name = "splitContainerSharing";
			// 
			// splitContainerSharing.Panel1
			// 
			resources.ApplyResources(this.splitContainerSharing.Panel1, "splitContainerSharing.Panel1");
			this.splitContainerSharing.Panel1.Controls.Add(this.labelSharingPath);
			this.splitContainerSharing.Panel1.Controls.Add(this.pictureBox1);
			this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataLocal);
			this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataSharing);
			// 
			// splitContainerSharing.Panel2
			// 
			resources.ApplyResources(this.splitContainerSharing.Panel2, "splitContainerSharing.Panel2");
			this.splitContainerSharing.Panel2.Controls.Add(this.label1);
			this.splitContainerSharing.Panel2.Controls.Add(this.checkBoxOverWrite);
			this.splitContainerSharing.Panel2.Controls.Add(this.listView1);
			// 
			// labelSharingPath
			// 
			resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
			this.labelSharingPath.Name = "labelSharingPath";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// radioButtonDataLocal
			// 
			resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
			this.radioButtonDataLocal.Name = "radioButtonDataLocal";
			this.radioButtonDataLocal.TabStop = true;
			this.radioButtonDataLocal.UseVisualStyleBackColor = true;
			this.radioButtonDataLocal.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
			// 
			// radioButtonDataSharing
			// 
			resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
			this.radioButtonDataSharing.Name = "radioButtonDataSharing";
			this.radioButtonDataSharing.TabStop = true;
			this.radioButtonDataSharing.UseVisualStyleBackColor = true;
			this.radioButtonDataSharing.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// checkBoxOverWrite
			// 
			resources.ApplyResources(this.checkBoxOverWrite, "checkBoxOverWrite");
			this.checkBoxOverWrite.Name = "checkBoxOverWrite";
			this.checkBoxOverWrite.UseVisualStyleBackColor = true;
			// 
			// listView1
			// 
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
			this.listView1.MultiSelect = false;
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			resources.ApplyResources(this.columnHeader1, "columnHeader1");
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// PurposeConfigureMasterImportDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.splitContainerSharing);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PurposeConfigureMasterImportDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PurposeConfigureImportDialog_FormClosed);
			this.Shown += new System.EventHandler(this.PurposeConfigureImportDialog_Shown);
			this.splitContainerSharing.Panel1.ResumeLayout(false);
			this.splitContainerSharing.Panel1.PerformLayout();
			this.splitContainerSharing.Panel2.ResumeLayout(false);
			this.splitContainerSharing.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainerSharing)).EndInit();
			this.splitContainerSharing.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Backed directly by the check box. Load overwrites it from settings when the dialog is
		/// shown, with a default of true, so a value set before showing does not survive.
		/// </summary>
		public bool OverWrite
		{
			get { return this.checkBoxOverWrite.Checked; }
			set { this.checkBoxOverWrite.Checked = value; }
		}

		public PurposeInfos PurposeInfos
		{
			get { return this.purposeCreateItem.PurposeInfos; }
		}

		public PurposeOrder PurposeOrder
		{
			get { return this.purposeCreateItem.PurposeOrder; }
		}

		public PartsSubSetInfos PartsSubSetInfos
		{
			get { return this.partsSubSetInfos; }
		}

		public CustomPatterns CustomPatterns
		{
			get { return this.customPatterns; }
		}

		public bool SharingModeChecked
		{
			get { return this.radioButtonDataSharing.Checked; }
			// Both buttons are written, local first. Setting true raises CheckedChanged only from
			// the sharing button, and setting false raises it only from the local button.
			set {
				this.radioButtonDataLocal.Checked = (value ? false : true);
				this.radioButtonDataSharing.Checked = value;
			}
		}

		/// <summary>
		/// Returns false, leaving the list empty, when the sharing read cannot start or any of the
		/// three files fails to load.
		/// </summary>
		public bool Initialize()
		{
			if (LoadFile() == false) {
				return false;
			}

			UpdateList();

			return true;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// Keeps the dialog open after OK when nothing was loaded to import. The base handler
			// runs first, and the cancel is applied afterwards.
			if (DialogResult == DialogResult.OK && this.PurposeInfos.Infos.Count == 0)
			{
				Application.MessageBox.ShowError("読み込む拡張線種がありません。", this.Text);
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Reads the three files from the chosen folder. The folder string is prefixed directly to
		/// each file name, with no separator added.
		/// </summary>
		private bool LoadFile()
		{
			string path;

			if (SharingModeChecked)
			{
				path = Application.SharingSettings.FullPathDocument;
				// A sharing read is bracketed: once ReadStartDocument succeeds, ReadEndDocument is
				// called on both the success path and the failure path.
				if (Application.SharingSettings.ReadStartDocument() == false)
					return false;
			}
			else
			{
				path = Application.Directories.LocalDataFiles;
			}

			// The loads short-circuit. If an earlier file fails, the later ones are not read, but
			// objects already loaded keep their contents.
			if (this.purposeCreateItem.Load(path + "PurposeInfos.dat")
				&& this.partsSubSetInfos.Load(path + "PartsSubSetInfos.dat")
				&& this.customPatterns.Load(path + "CustomPatterns.xml"))
			{
				// Without a stored order, one is built from the older DocumentSettings.xml. If
				// that file cannot be loaded, an empty order is used, so UpdateList can still
				// iterate it.
				if (this.purposeCreateItem.PurposeOrder == null)
				{	// DocumentSettings.xml の旧データをオーダーに変換
					SettingsProvider settingsProvider = new SettingsProvider();

					if (settingsProvider.Load(path + "DocumentSettings.xml"))
						this.purposeCreateItem.Load_OldOrder(settingsProvider, Application.PurposeList);
					else
						this.purposeCreateItem.PurposeOrder = new PurposeOrder();
				}

				if (SharingModeChecked)
					Application.SharingSettings.ReadEndDocument();

				return true;
			}
			else
			{
				if (SharingModeChecked)
					Application.SharingSettings.ReadEndDocument();

				return false;
			}
		}

		/// <summary>
		/// Lists purposes in PurposeOrder first, then any remaining infos whose PurposeType matches
		/// an item name in Application.PurposeList. For example, with infos A, B, C and order B, X,
		/// A, the list is B then A, X is skipped, and C is appended only if its type matches;
		/// otherwise it is not shown.
		/// </summary>
		void UpdateList()
		{
			PurposeCreateItem purposeCreateItem = this.purposeCreateItem;
			PurposeInfos infos = purposeCreateItem.PurposeInfos;
			PurposeOrder purposeOrder = purposeCreateItem.PurposeOrder;

			listView1.Items.Clear();

			if ((infos != null) && (infos.Infos != null) && (infos.Infos.Count != 0))
			{
				List<PurposeInfo> infoList = new List<PurposeInfo>();
				Dictionary<string, string> dic = new Dictionary<string, string>();
				string name;

				for (int i = 0; i < purposeOrder.Count; i++)
				{
					name = purposeOrder[i];

					if (infos.Infos.ContainsKey(name))
					{
						infoList.Add(infos.Infos[name]);
						dic[name] = name;
					}
				}
				int infosCount = infos.Infos.Count;

				if (dic.Count < infosCount)
				{
					foreach (string key in infos.Infos.Keys)
					{
						if (!dic.ContainsKey(key))
						{
							//拡張線組の中にないかを調べる
							bool found = false;
							// The inner break ends the item scan, and the outer loop condition
							// stops once found is set, so each key is added at most once.
							for (int i = 0; i < Application.PurposeList.Count && !found; i++)
							{
								for (int j = 0; j < Application.PurposeList[i].Count; j++)
								{
									if (infos.Infos[key].PurposeType == Application.PurposeList[i][j].Name)
									{
										infoList.Add(infos.Infos[key]);
										found = true;
										break;
									}
								}
							}
						}
					}
				}

				foreach (PurposeInfo purposeInfo in infoList)
				{
					// The item key is the purpose name, the text is indented by four spaces, and
					// the image key is PurposeListItem. The Tag carries the PurposeInfo itself.
					ListViewItem item = this.listView1.Items.Add(purposeInfo.Name, "    " + purposeInfo.Name, "PurposeListItem");

					item.Tag = purposeInfo;

					string group = purposeInfo.Category;
					string groupName = group;
					// An unknown category is used as both the group key and the group header. A
					// known one supplies its GroupName as the key and its DisplayGroupName as the
					// header.
					PurposeCategory category = Application.PurposeList[group];

					if (category != null)
					{
						group = category.GroupName;
						groupName = category.DisplayGroupName;
					}

					this.listView1.Groups.Add(group, groupName);
					this.listView1.Groups[group].Items.Add(item);
				}
			}
		}

		void Load()
		{
			string strKey = "PurposeConfigureMasterImportDialog.OverWrite";
			OverWrite = Application.Settings.GetBoolean(strKey, true);
		}

		void Save()
		{
			string strKey = "PurposeConfigureMasterImportDialog.OverWrite";
			Application.Settings.set_Boolean(strKey, this.OverWrite);
		}

		void PurposeConfigureImportDialog_Shown(object sender, EventArgs e)
		{
			Load();
		}

		void PurposeConfigureImportDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Persists the check box state and then releases the sharing document, whichever
			// button closed the dialog.
			Save();
			Application.SharingSettings.FinallyDocument();
		}

		/// <summary>
		/// Raised by both radio buttons. Choosing sharing while the shared folder is unavailable
		/// reports an error and reassigns local mode, which raises this handler again.
		/// </summary>
		void radioButtonData_CheckedChanged(object sender, EventArgs e)
		{
			if (SharingModeChecked && Application.SharingSettings.EnabledSharingDocument == false)
			{
				Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。",
					"共有の設定");
				SharingModeChecked = false;
			}

			if (sharingModeNewDocument != SharingModeChecked)
			{
				Cursor cursor = this.Cursor;
				this.Cursor = Application.Cursors["WaitCursor"];

				// Swaps with the backup only when one exists and the sharing document needs no
				// fresh read. In that case the previous data is restored without disk access.
				if (backPurposeCreateItem != null && backPartsSubSetInfos != null
					&& ((SharingModeChecked && Application.SharingSettings.IsNeedReadDocument()) == false))
				{	// 前に戻す
					PurposeCreateItem t1 = backPurposeCreateItem;
					PartsSubSetInfos t2 = backPartsSubSetInfos;
					CustomPatterns t3 = backCustomPatterns;
					backPurposeCreateItem = this.purposeCreateItem;
					backPartsSubSetInfos = this.partsSubSetInfos;
					backCustomPatterns = this.customPatterns;
					this.purposeCreateItem = t1;
					this.partsSubSetInfos = t2;
					this.customPatterns = t3;
				}
				else
				{
					// Otherwise the current data is copied into new backup objects before LoadFile
					// replaces the current objects' contents.
					PurposeCreateItem t1 = new PurposeCreateItem();
					backPurposeCreateItem = t1;
					t1.Copy(this.purposeCreateItem);
					PartsSubSetInfos t2 = new PartsSubSetInfos();
					backPartsSubSetInfos = t2;
					t2.Copy(this.partsSubSetInfos);
					CustomPatterns t3 = new CustomPatterns();
					backCustomPatterns = t3;
					t3.Copy(this.customPatterns);

					// On failure, the copies become the current data, the backups are cleared, and
					// the radio buttons are flipped back. Flipping back matches the recorded mode,
					// so the handler raised by it reloads nothing.
					if (LoadFile() == false)
					{	// 前に戻す
						this.purposeCreateItem = t1;
						this.partsSubSetInfos = t2;
						this.customPatterns = t3;
						backPurposeCreateItem = null;
						backPartsSubSetInfos = null;
						backCustomPatterns = null;
						SharingModeChecked = (SharingModeChecked ? false : true);
						this.Cursor = cursor;

						return;
					}
				}

				UpdateList();
				this.labelSharingPath.Visible = SharingModeChecked;
				this.sharingModeNewDocument = SharingModeChecked;

				this.Cursor = cursor;
			}
		}
	}
	
	/// <summary>
	/// Clears purpose marks from single lines. With a preselection, one Enter deletes and ends the
	/// command. Without one, each Enter deletes the picked lines and clears the selection, and an
	/// Enter with nothing picked ends the command.
	/// </summary>
	public class PurposeMarkDelete : Command
	{
		SelectEntity selectEntity;

		public PurposeMarkDelete() : base()
		{
		}

		/// <summary>
		/// Enabled when nothing is selected, or when at least one selected entity is a single line.
		/// </summary>
		static public void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			//	マークコマンドの Status 設定も編集してください。

			status.Exists = true;
			status.Enabled = false;

			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; i++)
				{
					if (selectEntity[i].Entity is SingleLine)
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// ObjectStart records whether lines were preselected. OnEnter and OnEnd use it to
			// decide whether to end the command or keep picking.
			this.ObjectStart = (selectEntity.Count > 0);
			this.EnterByObjectStart = true;
			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectModule = false;
			this.selectEntity.SelectMode = SelectEntity.SelectModeFlags.LastPickEnable;

			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = this.selectEntity;
			base.OperationMessage = "単線を選択します。";
		}

		public override void OnEnd()
		{
			if (this.ObjectStart == false)
			{
				this.selectEntity.Clear();
			}
		}

		public override void OnEnter()
		{
			this.DeletePurposeMark();

			if (this.ObjectStart)
			{
				this.CommandEnd();
			}
			else if (this.selectEntity.Count == 0)
			{
				this.CommandEnd();
			}
			else
			{
				this.selectEntity.Clear();
			}
		}

		public override void OnBack()
		{
			// Pending updates are cancelled first. If nothing has been flushed yet, Back ends the
			// command; otherwise it undoes the last flushed deletion.
			base.CancelUpdateEntities();

			if (base.FlushCount == 0)
			{
				this.CommandEnd();
			}
			else
			{
				base.Undo();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// Restricts picking to single lines, matching the rule used by the status check.
			return ((entity as SingleLine) != null);
		}

		void DeletePurposeMark()
		{
			DbEntities entities = this.selectEntity.GetEntities();

			if ((entities != null) && (entities.Count > 0))
			{
				foreach (DbEntity dbEntity in entities.Values)
				{
					ClearMark(dbEntity);
				}

				// The updates are flushed only when at least one entity was selected.
				base.FlushUpdateEntities();
			}
		}

		void ClearMark(DbEntity dbEntity)
		{
			SingleLine singleLine = dbEntity as SingleLine;

			if (singleLine != null)
			{
				PointArray endPoints = new PointArray();
				FacilityEntity parent;

				foreach (uint id in singleLine.OnLineIDs)
				{
					parent = FindEntity(id) as FacilityEntity;

					if (parent != null)
					{
						// Mark points are reset only on route entities that have both chained
						// items 1 and 2. Other entities the line lies on are left unchanged.
						if (parent.IsRoute())
						{
							if ((parent.get_ChainedItem(1) != null)
								&& (parent.get_ChainedItem(2) != null))
							{
								parent.ResetPurposeMarkPoints();
							}
						}
					}
				}

				// After the parents are handled, the line's marks are hidden and its hidden-mark
				// view is cleared.
				singleLine.MarkHide = true;
				singleLine.ClearHideMarkView();
				singleLine.DummyEdit();
			}
		}
	}
}
