/*
 * Shows a panel where the user picks a wiring mark group and a mark from an ArticleMarkSetting,
 * turns mark use on or off, and saves the choice separately for each command. Choosing a group
 * refills the mark combo box, and a mark change raises ParamChanged and ArticleChanged. The
 * isMarkChangedByProgram and isMarkChangedByUser flags separate code-driven changes from user
 * changes. That separation decides what goes into backupInfoIDByUser, the ID that UpdateParameters
 * stores. Another instance can be linked as contextRibbon; changes are then copied to it and
 * button clicks go to its subscribers. ArticleMarkSetting should be assigned before
 * AcquireParameters, because ID lookups go through its Infos.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Commands;
using ValleLia.Primitives;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 配線施設作図記号作成で使用する記号形式等選択パネルのコントロールクラス
	/// </summary>
	public class WiringCreateArticleMarkPanel : UserControl, ICommandChildPanel
	{
		private ArticleMarkComboBox markComboBox;
		private FlatButton configureButton;
		private Label label1;
		private ComboBoxWithHeadline groupComboBox;
		private FlatButton spuitButton;
		private ComboBoxWithHeadline groupComboBoxNoSetting;
		private CheckBox checkBoxMark;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Provides the ConstructDivisionSetting, the Patterns and the Settings store, and its ID
		/// picks the parameter key prefix.
		/// </summary>
		private Command command;
		/// <summary>
		/// When not null, group, mark and checkbox changes are pushed to this panel, and configure
		/// and dropper clicks are raised on its events instead of this panel's.
		/// </summary>
		private WiringCreateArticleMarkPanel contextRibbon;
		private ArticleMarkSetting articleMarkSetting;
		/// <summary>
		/// Mark ID that UpdateParameters writes to the command settings; it is refreshed only when
		/// a change counts as the user's.
		/// </summary>
		private uint backupInfoIDByUser;
		/// <summary>
		/// Set to true around code-driven selections so the change handlers do not record them as
		/// user choices.
		/// </summary>
		private bool isMarkChangedByProgram;
		private bool isMarkChangedByUser;
		private bool isAlignmentChangedByProgram;
		private bool isAlignmentChangedByUser;
		private bool locked;
		private List<string> spuitCheckKeys;

		public WiringCreateArticleMarkPanel (Command command)
		{
			try
			{
				InitializeComponent ();
				DpiHelper.SetupDefaultFont (this);
				this.Text = "A mark for the number of wire";
				this.command = command;
				this.articleMarkSetting = new ArticleMarkSetting ();
				this.locked = false;
				this.markComboBox.ConstructDivisionSetting = command.ConstructDivisionSetting;
				this.markComboBox.Patterns = command.Patterns;
				this.markComboBox.SetBaseAlignment (ValleLia.Drawing.Text.Alignment.Center);
				String unsetString = "Unset";
				this.groupComboBoxNoSetting.Items.Add (unsetString);
				this.groupComboBoxNoSetting.SelectedIndex = 0;
				// Created empty here so AcquireParameters can append the stored keys to it.
				this.SpuitCheckKeys = new List<string> ();
				this.contextRibbon = null;
				ValleLia.Application.ToolTip.Set (spuitButton, "WiringCreateArticleMarkPanel.SpuitButton", 2);
			}
			catch
			{
				// Releases the partly built controls before the exception is rethrown to the
				// caller.
				base.Dispose (true);
				throw;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WiringCreateArticleMarkPanel));
			this.configureButton = new ValleLia.Forms.Controls.FlatButton();
			this.groupComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxMark = new System.Windows.Forms.CheckBox();
			this.groupComboBoxNoSetting = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.markComboBox = new ValleLia.Commands.Electric.ArticleMarkComboBox();
			this.SuspendLayout();
			// 
			// configureButton
			// 
			resources.ApplyResources(this.configureButton, "configureButton");
			this.configureButton.FlatStyle = false;
			this.configureButton.Name = "configureButton";
			this.configureButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.NEAR;
			this.configureButton.ButtonClick += new System.EventHandler(this.ConfigureButton_ButtonClick);
			// 
			// groupComboBox
			// 
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.MaxLength = 32766;
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.GroupComboBox_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// checkBoxMark
			// 
			resources.ApplyResources(this.checkBoxMark, "checkBoxMark");
			// Starts checked, so the group combo box is visible and the read-only "Unset" box is
			// hidden until the user clears the check.
			this.checkBoxMark.Checked = true;
			this.checkBoxMark.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark.Name = "checkBoxMark";
			this.checkBoxMark.UseVisualStyleBackColor = true;
			this.checkBoxMark.CheckedChanged += new System.EventHandler(this.CheckBoxMark_CheckedChanged);
			// 
			// groupComboBoxNoSetting
			// 
			resources.ApplyResources(this.groupComboBoxNoSetting, "groupComboBoxNoSetting");
			this.groupComboBoxNoSetting.MaxLength = 32766;
			this.groupComboBoxNoSetting.Name = "groupComboBoxNoSetting";
			this.groupComboBoxNoSetting.ReadOnly = true;
			this.groupComboBoxNoSetting.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// markComboBox
			// 
			resources.ApplyResources(this.markComboBox, "markComboBox");
			this.markComboBox.CurrentArticleMarkDetail = null;
			this.markComboBox.Name = "markComboBox";
			this.markComboBox.SelectedChanged += new System.EventHandler(this.MarkComboBox_SelectedChanged);
			// 
			// WiringCreateArticleMarkPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxMark);
			this.Controls.Add(this.groupComboBoxNoSetting);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.configureButton);
			this.Controls.Add(this.markComboBox);
			this.Controls.Add(this.spuitButton);
			this.Name = "WiringCreateArticleMarkPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		//コントロール内のパラメータが変更されたときに発生するイベント
		public event EventHandler ParamChanged;
		//図形作成時の設定ボタンが押された時に発生するイベント
		public event EventHandler ConfigureClick;
		//スポットボタンが押された時に発生するイベント
		public event EventHandler SpuitButtonClick;
		//記号が変更された時に発生するイベント
		public event EventHandler ArticleChanged;
		//レコード数ラベル選択チェックボックスがチェックされたときに発生するイベント
		public event EventHandler EnableCheckClick;

		//配線施設作図記号設定クラス
		public ArticleMarkSetting ArticleMarkSetting
		{
			get
			{
				return this.articleMarkSetting;
			}
			set
			{
				// Suppresses user-change recording while the group list is rebuilt and the
				// selection is restored.
				this.isMarkChangedByProgram = true;
				int index;
				ArticleMarkGroup current;
				bool bEqual;
				string unsetString;
				// The current mark and group IDs are captured before the setting is replaced, so
				// they can be selected again from the new lists.
				uint item = this.ArticleMarkID;
				uint groupID = this.ArticleGroupID;
				this.articleMarkSetting = value;
				List<ArticleMarkGroup> groupList = value.GetGroupList ();
				this.groupComboBox.Items.Clear ();
				//先頭は「無」
				unsetString = "Unset";
				// Index 0 is always this string, so real groups start at index 1; ArticleGroupID
				// reads index 0 as "no group" (uint.MaxValue).
				this.groupComboBox.Items.Add (unsetString);
				foreach (ArticleMarkGroup group in groupList)
				{
					// Groups whose Order is empty are left out of the list.
					if ( group.Order.Count > 0)
					{
						this.groupComboBox.Items.Add (group);
					}
				}
				if (this.groupComboBox.Items.Count > 0)
				{
					bEqual = false;
					// The loop has no break, so the last matching index wins; for example, if the
					// previous group ID 5 sits at index 2, index 2 is selected, and if it is gone,
					// the check below falls back to index 0.
					for (index = 0; index < this.groupComboBox.Items.Count; index ++)
					{
						current = this.groupComboBox.Items[index] as ArticleMarkGroup;
						if (current != null && current.ID == groupID)
						{
							this.groupComboBox.SelectedIndex = index;
							bEqual = true;
						}
					}
					if (!bEqual)
					{
						this.groupComboBox.SelectedIndex = 0;
					}
				}
				// Selects the previous mark again; an ID missing from the new Infos that is
				// neither uint.MaxValue nor 0 leaves the combo boxes unchanged.
				this.ArticleMarkID = item;
				this.isMarkChangedByProgram = false;
			}
		}

		//現在選択されている配線施設作図記号IDを得ます
		public uint ArticleMarkID
		{
			get
			{
				uint retVal = this.markComboBox. SelectedID;
				return retVal;
			}
			set
			{
				if (this.articleMarkSetting.Infos.Contains (value))
				{
					// The group is selected first, because changing the group rebuilds the mark
					// list and resets it to index 0; only then can SelectedID find the mark.
					this.ArticleGroupID = this.articleMarkSetting.Infos [value].GroupID;
					this.isMarkChangedByProgram = true;
					this.markComboBox.SelectedID = value;
					this.isMarkChangedByProgram = false;
				}
				else
				{
					// uint.MaxValue means "no mark": the Unset group is selected and the mark
					// combo box is cleared to the same value.
					if (value == uint.MaxValue)
					{
						this.ArticleGroupID = uint.MaxValue;
						this.isMarkChangedByProgram = true;
						this.markComboBox.SelectedID = uint.MaxValue;
						this.isMarkChangedByProgram = false;
					}
					else if (value == 0)
					{
						// ID 0 only resets the group to Unset and leaves the mark combo box as it
						// is.
						this.ArticleGroupID = uint.MaxValue;
					}
				}
			}
		}

		//現在選択されている配線施設作図記号グループIDを得ます
		public uint ArticleGroupID
		{
			get
			{
				uint ret;
				// Both index -1 and index 0 (the Unset string) report uint.MaxValue.
				if (this.groupComboBox.SelectedIndex >= 0 && this.groupComboBox.SelectedIndex != 0)
				{
					ArticleMarkGroup args = this.groupComboBox.Items[this.groupComboBox.SelectedIndex] as ArticleMarkGroup;
					ret = args.ID;
				}
				else
				{
					ret = uint.MaxValue;
				}
				return ret;
			}
			set
			{
				int index = 0, i;
				bool bSelected;
				bSelected = false;
				// Starts at 1 to skip the Unset string at index 0.
				for (i = 1; i < this.groupComboBox.Items.Count; i ++)
				{
					ArticleMarkGroup group = this.groupComboBox.Items[i] as ArticleMarkGroup;
					{
						if (value == group.ID)
						{
							index = i;
							bSelected = true;
							break;
						}
					}
				}
				if (bSelected)
				{
					this.isMarkChangedByProgram = true;
					this.groupComboBox.SelectedIndex = index;
					this.isMarkChangedByProgram = false;
				}
				else
				{
					this.isMarkChangedByProgram = true;
					// When the ID is not found, uint.MaxValue selects Unset and any other value
					// falls back to index 1; for example, 7 with items [Unset, g3, g4] selects g3.
					if (value == uint.MaxValue)
					{
						this.groupComboBox.SelectedIndex = 0;
					}
					else if (this.groupComboBox.Items.Count > 0)
					{
						this.groupComboBox.SelectedIndex = 1;
					}
					else
					{
						this.groupComboBox.SelectedIndex = -1;
					}
					// The handler is called directly, so the mark list is rebuilt on this path
					// even if the combo box raised no change event of its own.
					this.GroupComboBox_SelectedIndexChanged (null, null);
					this.isMarkChangedByProgram = false;
				}
			}
		}

		//単位の記号の表示フラグを得る、または設定する
		public bool MarkChecked
		{
			get
			{
				bool ret = this.checkBoxMark.Checked;
				return ret;
			}
			set
			{
				this.checkBoxMark.Checked = value;
			}
		}

		//単位の記号が使用変更されたかどうか。trueの場合は使用者に変更された
		public bool IsMarkChangedByUser
		{
			get
			{
				return this.isMarkChangedByUser;
			}
			set
			{
				this.isMarkChangedByUser = value;
			}
		}

		//単位の記号がプログラム変更されたかどうか。 trueの場合はプログラムで変更された
		public bool IsMarkChangedByProgram
		{
			get
			{
				return this.isMarkChangedByProgram;
			}
			set
			{
				this.isMarkChangedByProgram = value;
			}
		}

		//配置位置が使用者変更されたかどうか。 trueの場合は使用者に変更された
		public bool IsAlignmentChangedByUser
		{
			get
			{
				return this.isAlignmentChangedByUser;
			}
			set
			{
				this.isAlignmentChangedByUser = value;
			}
		}

		//配置位置がプログラム変更されたかどうか。 trueの場合はプログラムで変更された
		public bool IsAlignmentChangedByProgram
		{
			get
			{
				return this.isAlignmentChangedByProgram;
			}
			set
			{
				this.isAlignmentChangedByProgram = value;
			}
		}

		//スポイトボタンの有効無効状態を得る、または設定する
		public bool SpuitButtonChecked
		{
			get
			{
				bool ret = this.spuitButton.Checked;
				return ret;
			}
			set
			{
				this.spuitButton.Checked = value;
			}
		}

		//レコード数表示可能位置保持データ
		public List<string> SpuitCheckKeys
		{
			get
			{
				return this.spuitCheckKeys;
			}
			set
			{
				this.spuitCheckKeys = value;
			}
		}

		//パネルのロック状態を得る
		public bool Locked {
			// Changed only through LockPanel.
			get
			{
				return locked;
			}
		}

		//パラメータのキーを得ます
		private void GetParametersKey(ref string key1, ref string key2)
		{
			// The command ID picks the key prefixes, so the two commands keep separate stored
			// values; key1 holds the mark ID and MarkChecked, key2 holds the dropper keys.
			if (this.command.ID == "Cmd.Electric.ElectricWireSymbolCreate")
			{
				key1 = "Cmd.Facility.WiringCreateArticleMarkPanel2.";
				key2 = "CmdPanel.Electric.WiringCreateArticleMarkPanel2.";
			}
			else
			{
				key1 = "Cmd.Facility.WiringCreateArticleMarkPanel.";
				key2 = "CmdPanel.Electric.WiringCreateArticleMarkPanel.";
			}
		}
		//パラメータを取得する
		public virtual void AcquireParameters()
		{
			// Both flags are raised so that selecting the stored mark during loading is not
			// recorded as a user change.
			this.isMarkChangedByProgram = true;
			this.isAlignmentChangedByProgram = true;
			String key1 = null;
			String key2 = null;
			this.GetParametersKey (ref key1, ref key2);
			uint articleMarkID = command.Settings.GetUInt32 (key1 + "ArticleMarkID", 0);
			// Used only when no mark ID is stored and the default 0 is not a known ID; it takes
			// the first ID of the first group that has one, or uint.MaxValue if no group has any.
			if (command.Settings.ContainsKey (key1 + "ArticleMarkID") == false && this.articleMarkSetting.Infos.Contains(articleMarkID) == false)
			{
				var groups = this.articleMarkSetting.GetGroupList();
				articleMarkID = uint.MaxValue;
				bool found = false;
				foreach (ArticleMarkGroup group in groups)
				{
					foreach (uint infoKey in group.Order)
					{
						articleMarkID = infoKey;
						found = true;
						break;
					}
					if (found)
					{
						break;
					}
				}
			}
			this.ArticleMarkID = articleMarkID;
			this.isMarkChangedByProgram = false;
			this.isAlignmentChangedByProgram = false;
			// The loaded mark becomes the baseline that UpdateParameters saves until the user
			// changes it.
			this.backupInfoIDByUser = this.ArticleMarkID;
			// Keys are stored as a count plus indexed entries; for example, a count of 2 reads
			// "SpuitCheckKey.0" and "SpuitCheckKey.1" under the key2 prefix, and each is appended
			// to the existing list.
			int spuitCheckKeysCount = ValleLia.Application.Parameters.GetInt32 (key2 + "SpuitCheckKeysCount", 0);
			for (int i = 0; i < spuitCheckKeysCount; i ++)
			{
				String emptyStr = "";
				String wirePosInfoPref = "SpuitCheckKey.";
				String spuitCheckKeyTemp = ValleLia.Application.Parameters.GetString (key2 + wirePosInfoPref + i, emptyStr);
				this.spuitCheckKeys.Add (spuitCheckKeyTemp);
			}
			// Defaults to checked when nothing is stored.
			this.MarkChecked = ValleLia.Application.Parameters.GetBoolean (key1 + "MarkChecked", true);
		}

		//パラメータを保存する
		public virtual void UpdateParameters()
		{
			// The current mark is captured unless the last change was flagged as code-driven and
			// the user has not changed it; in that case the earlier backup ID is written instead.
			if ( !this.isMarkChangedByProgram || this.isMarkChangedByUser )
			{
				this.SetBackupInfoID();
			}
			String key1 = null;
			String key2 = null;
			this.GetParametersKey (ref key1, ref key2);
			command.Settings.set_UInt32 (key1 + "ArticleMarkID", this.backupInfoIDByUser);
			// The count is written first so AcquireParameters knows how many indexed entries to
			// read back.
			ValleLia.Application.Parameters.set_Int32 (key2 + "SpuitCheckKeysCount", this.SpuitCheckKeys.Count);
			for( int i = 0; i < this.SpuitCheckKeys.Count; i ++ )
			{
				String wirePosInfoPref = "SpuitCheckKey.";
				ValleLia.Application.Parameters.set_String (key2 + wirePosInfoPref + i, this.spuitCheckKeys [i]);
			}
			ValleLia.Application.Parameters.set_Boolean (key1 + "MarkChecked", this.MarkChecked);
		}

		//コンテキストリボンコントロールを初期化する
		public void InitContextPanel(WiringCreateArticleMarkPanel control)
		{
			// Loads this panel's own stored values, then overwrites them with the source panel's
			// values; the group is set before the mark because setting the group rebuilds the mark
			// list.
			AcquireParameters ();
			this.ArticleGroupID = control.ArticleGroupID;
			this.ArticleMarkID = control.ArticleMarkID;
			this.MarkChecked = control.MarkChecked;
			this.spuitButton.Visible = false;
			// The link is set only after copying, so the handlers fired by the copy do not push
			// the values back to the source panel.
			this.contextRibbon = control;
		}

		//他のパネルから記号設定ボタンスイッチ押下の時に、現在のパネル情報を更新する
		public void UpdateDetailBySettingButtons(WiringCreateArticleMarkPanel control)
		{
			if (control != null)
			{
				// The mark ID is read before the setting is replaced, because assigning the
				// setting rebuilds the lists; it is applied again afterwards.
				uint temCommaID = control.ArticleMarkID;
				this.ArticleMarkSetting = control.ArticleMarkSetting;
				this.ArticleMarkID = temCommaID;
			}
		}

		//パネルロックの状態を設定する。  trueの場合はパネルコントロールをロックする、falseの場合は解除する
		public void LockPanel(bool @lock)
		{
			// Nothing happens when the requested state equals the current one; the configure and
			// dropper buttons are never touched here.
			if (locked != @lock)
			{
				checkBoxMark.Enabled = !@lock;
				groupComboBox.Enabled = !@lock;
				groupComboBoxNoSetting.Enabled = !@lock;
				// The mark combo box is enabled only when the panel is unlocked, the checkbox is
				// checked and a nonzero mark ID is selected.
				this.markComboBox.Enabled = (!@lock && this.checkBoxMark.Checked && this.ArticleMarkID != 0);
				locked = @lock;
			}
		}

		/// <summary>
		/// 配線施設作図物象の式内容が変更されたイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void MarkComboBoxReNew ( object sender, EventArgs e )
		{
			// Ignored while no mark is selected; the sender's type decides what is passed to the
			// mark combo box.
			if ( ArticleMarkID != uint.MaxValue )
			{
				// A floor panel and a construct-division panel both supply a ConstructDivisionID.
				WiringCreateFloorPanel fp = sender as WiringCreateFloorPanel;
				if ( fp != null )
				{
					//階に変更がある場合
					markComboBox.CurrentConstructionID = fp.ConstructDivisionID;
				}

				WiringCreateConstructDivisionPanel cdp = sender as WiringCreateConstructDivisionPanel;
				if ( cdp != null )
				{
					//分類に変更がある場合
					markComboBox.CurrentConstructionID = cdp.ConstructDivisionID;
				}

				ArticleMarkDetailPanel mdp = sender as ArticleMarkDetailPanel;
				if ( mdp != null )
				{
					//記号に変更がある場合
					markComboBox.CurrentArticleMarkDetail = mdp.Detail;
				}
			}
		}

		//作図記号マークコンボボックスの選択が変更された時に発生するイベント
		private void MarkComboBox_SelectedChanged (object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				// Keeps the linked panel on the same mark; that panel's own handler then runs with
				// its flags.
				this.contextRibbon.ArticleMarkID = this.ArticleMarkID;
			}
			// A change counts as the user's when it is not code-driven, or when the user has
			// already changed the mark; in either case it becomes the ID to save.
			if (!this.isMarkChangedByProgram || this.isMarkChangedByUser)
			{
				this.isMarkChangedByUser = true;
				this.backupInfoIDByUser = this.ArticleMarkID;
			}
			if (this.ParamChanged != null)
			{
				// ParamChanged and ArticleChanged are both raised with this panel as sender and
				// null arguments.
				this.ParamChanged (this, null);
			}
			if ( this.ArticleChanged != null )
			{
				this.ArticleChanged ( this, null );
			}
		}

		//設定ボタンが押された時に発生するイベント
		private void ConfigureButton_ButtonClick (object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				// With a linked panel, its subscribers get the click with the original sender and
				// arguments; otherwise this panel's subscribers get it with this panel as sender.
				if (this.contextRibbon.ConfigureClick != null)
				{
					this.contextRibbon.ConfigureClick (sender, e);
				}
			}
			else
			{
				if (this.ConfigureClick != null)
				{
					this.ConfigureClick (this, null);
				}
			}
		}

		//配線施設作図記号グループボックスの選択が変更された時に発生するイベント
		private void GroupComboBox_SelectedIndexChanged (object sender, EventArgs e)
		{
			// The bounds check covers the direct call from the ArticleGroupID setter, where the
			// index can be -1; button and mark-combo states are not changed while locked.
			if (this.groupComboBox.Items.Count > this.groupComboBox.SelectedIndex && this.groupComboBox.SelectedIndex >= 0 && !locked)
			{
				// True only when a real group is selected, not the Unset string, and mark use is
				// checked; otherwise the mark combo box is set to line-only and disabled.
				bool bIsArticleMarkGroup = (this.groupComboBox.Items [this.groupComboBox.SelectedIndex].GetType () == typeof (ArticleMarkGroup) && this.MarkChecked);
				this.markComboBox.LineOnly = !bIsArticleMarkGroup;
				this.markComboBox.Enabled = bIsArticleMarkGroup;
			}
			if (this.contextRibbon != null)
			{
				this.contextRibbon.ArticleGroupID = this.ArticleGroupID;
			}
			// A group change not made by code marks the selection as the user's, so
			// UpdateParameters will save it.
			if (!this.isMarkChangedByProgram)
			{   
				this.isMarkChangedByUser = true;
			}
			// Refills the mark list for the selected group (uint.MaxValue for Unset) and moves the
			// selection to the first entry.
			this.markComboBox.ArticleMarkInfoList = this.articleMarkSetting.GetInfoList (this.ArticleGroupID);
			this.markComboBox.SelectedIndex = 0;
		}

		//スポットボタンが押された時に発生するイベント
		private void SpuitButton_ButtonClick (object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				// Forwarded the same way as the configure click.
				if (this.contextRibbon.SpuitButtonClick != null)
				{
					this.contextRibbon.SpuitButtonClick (sender, e);
				}
			}
			else if (this.SpuitButtonClick != null)
			{
				this.SpuitButtonClick (this, null);
			}
		}

		//CheckBoxを変更する
		private void CheckBoxMark_CheckedChanged (object sender, EventArgs e)
		{
			if (this.contextRibbon != null)
			{
				// Mirrors the checkbox state to the linked panel.
				this.contextRibbon.MarkChecked = this.MarkChecked;
			}
			// Only one of the two group boxes is shown: the real group list when checked, the
			// read-only "Unset" box when not.
			this.groupComboBox.Visible = this.MarkChecked;
			this.groupComboBoxNoSetting.Visible = !this.MarkChecked;
			// Unlike the group handler, this test uses a nonzero mark ID rather than the type of
			// the selected group item.
			bool bIsArticleMarkGroup = (this.MarkChecked && this.ArticleMarkID != 0);
			this.markComboBox.LineOnly = !bIsArticleMarkGroup;
			this.markComboBox.Enabled = bIsArticleMarkGroup;
			this.markComboBox.Invalidate ();
			if (this.EnableCheckClick != null)
			{
				this.EnableCheckClick (this, null);
			}
		}

		/// <summary>
		/// Flags the current mark as the user's choice, so UpdateParameters saves it even after a
		/// code-driven change.
		/// </summary>
		public void SetBackupInfoID()
		{
			this.isMarkChangedByUser = true;
			this.backupInfoIDByUser = this.ArticleMarkID;
		}

		/// <summary>
		/// Updates the current construction ID.
		/// </summary>
		/// <param name="id">The identifier.</param>
		public void SetCurrentConstructionID(uint id)
		{
			// Passes the construct division ID directly to the mark combo box, without the
			// uint.MaxValue check that MarkComboBoxReNew applies.
			this.markComboBox.CurrentConstructionID = id;
		}
	}
}
