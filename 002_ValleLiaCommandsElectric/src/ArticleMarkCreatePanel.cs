/*
 * Provides a Windows Forms panel for choosing an article mark: a group drop-down filters the mark
 * combo box, a checkbox turns mark drawing on or off, and two buttons forward configure and
 * dropper clicks as events. Setting ArticleMarkSetting rebuilds the group list from a cloned
 * setting and restores the previous mark, and ArticleMarkID and ArticleGroupID keep the two combo
 * boxes in step. AcquireParameters loads the enable flag and mark ID from command.Settings, and
 * UpdateParameters writes them back. While these programmatic changes run, isMarkChangedByProgram
 * is raised and exposed through IsMarkChangedByProgram.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

using ValleLia.Tools;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;


namespace ValleLia.Commands.Electric
{
	public class ArticleMarkCreatePanel : UserControl, ICommandChildPanel
	{
		private ArticleMarkComboBox markComboBox;
				
		private FlatButton configureButton;

		private Label label1;

		private ValueBox groupComboBox;
		
		private CheckBox markCheckBox;
		private FlatButton spuitButton;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Zero means no mark was chosen; ArticleGroupID also returns it when the "Unset" entry is
		/// selected. uint.MaxValue is the separate marker for no selection at all.
		/// </summary>
		const uint invalidArticleMarkID = (uint)0;
		
		private Command command;
		
		private ArticleMarkSetting articleMarkSetting;

		/// <summary>
		/// Set around programmatic selection changes and read back through IsMarkChangedByProgram.
		/// </summary>
		private bool isMarkChangedByProgram = false;
		/// <summary>
		/// True only while ParamChanged is being raised from a mark-combo selection.
		/// </summary>
		private bool selectChanged = false;

		public ArticleMarkCreatePanel(Command command)
		{
			bool InitializeOk = false;

			// If any initialization step throws, the finally block disposes the half-built control
			// before the exception propagates.
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				
#region Initialize
				Text = "Contents";
				
				this.command = command;
				this.articleMarkSetting = new ArticleMarkSetting();

				this.markComboBox.ConstructDivisionSetting = command.ConstructDivisionSetting;

				this.markComboBox.Patterns = command.Patterns;

				ValleLia.Application.ToolTip.Set(this.spuitButton, "ArticleMarkCreatePanel.SpuitButton", 2);
#endregion
				
				InitializeOk = true;
			}
			finally
			{
				if (InitializeOk == false)
					Dispose();
			}			
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(ArticleMarkCreatePanel));
			this.configureButton = new FlatButton();
			this.groupComboBox = new ValueBox();
			this.label1 = new Label();
			this.markCheckBox = new CheckBox();
			this.spuitButton = new FlatButton();
			this.markComboBox = new ArticleMarkComboBox();
			this.SuspendLayout();
			// 
			// configureButton
			// 
			resources.ApplyResources(this.configureButton, "configureButton");
			this.configureButton.FlatStyle = false;
			this.configureButton.Name = "configureButton";
			this.configureButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.configureButton.ButtonClick += new EventHandler(this.ConfigureButton_ButtonClick);
			// 
			// groupComboBox
			// 
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Style = ValueBoxStyle.DropDownList;
			this.groupComboBox.SelectedIndexChanged += new EventHandler(this.GroupComboBox_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// markCheckBox
			// 
			resources.ApplyResources(this.markCheckBox, "markCheckBox");
			this.markCheckBox.Checked = true;
			this.markCheckBox.CheckState = CheckState.Checked;
			this.markCheckBox.Name = "markCheckBox";
			this.markCheckBox.UseVisualStyleBackColor = true;
			this.markCheckBox.CheckedChanged += new EventHandler(this.MarkCheckBox_CheckedChanged);
			// 
			// spuitButton
			// 
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.ButtonClick += new EventHandler(this.SpuitButton_Click);
			// 
			// markComboBox
			// 
			resources.ApplyResources(this.markComboBox, "markComboBox");
			this.markComboBox.CurrentArticleMarkDetail = null;
			this.markComboBox.Name = "markComboBox";
			this.markComboBox.SelectedChanged += new EventHandler(this.MarkComboBox_SelectedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.markCheckBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.configureButton);
			this.Controls.Add(this.markComboBox);
			this.Name = "ArticleMarkCreatePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region イベント
		public event EventHandler ParamChanged;
		protected void raise_ParamChanged(object value0, EventArgs value1)
		{
			// The handler is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			EventHandler evt = ParamChanged;
			if (evt != null)
			{
				evt(value0, value1);
			}		
		}

		public event EventHandler ConfigureClick;
		protected void raise_ConfigureClick(object value0, EventArgs value1)
		{
			EventHandler evt = ConfigureClick;
			if (evt != null)
			{
				evt(value0, value1);
			}		
		}
		public event EventHandler SpuitButtonClick;
		protected void raise_SpuitButtonClick(object value0, EventArgs value1)
		{
			EventHandler evt = SpuitButtonClick;
			if (evt != null)
			{
				evt(value0, value1);
			}		
		}
		
		#endregion

		/// <summary>
		/// 物品符号情報
		/// </summary>
		public ArticleMarkSetting ArticleMarkSetting
		{
			get { return articleMarkSetting; }
			set
			{
				isMarkChangedByProgram = true;
				
				// Both IDs are read before the rebuild because their getters read the combo boxes,
				// which are about to be cleared.
				var oldItemID = this.ArticleMarkID;
				uint gid = this.ArticleGroupID;
				var setting = value.Clone();
				this.articleMarkSetting = setting;
				
				var gs = setting.GetGroupList();
				groupComboBox.Items.Clear();
				// Index 0 always holds the "Unset" string. Only groups whose Order is non-empty
				// follow it, so every later entry is an ArticleMarkGroup.
				var unset = "Unset";
				((System.Collections.ArrayList)(groupComboBox.Items)).Add(unset);				
				foreach(var g in gs)
				{
					if (g.Order.Count > 0)
						((System.Collections.ArrayList)(groupComboBox.Items)).Add(g);
				}
				
				if (((System.Collections.ArrayList)(groupComboBox.Items)).Count > 0)
				{
					//初期設定
					bool isValid = false;
					// The scan does not stop at a match, so if group IDs repeat, the last matching
					// entry wins. If nothing matches, index 0 ("Unset") is selected.
					for (int i=0; i<((System.Collections.ArrayList)(groupComboBox.Items)).Count; i++)
					{
						var item = (((System.Collections.ArrayList)(groupComboBox.Items))[i])as ArticleMarkGroup;
						if (item != null && item.ID == gid)
						{
							groupComboBox.SelectedIndex = i;
							isValid = true;
						}
					}
					if(!isValid)
						groupComboBox.SelectedIndex = 0;
				}

				// Re-applying the old mark ID reselects its group and mark if that mark still
				// exists in the new setting; otherwise "Unset" is selected.
				this.ArticleMarkID = oldItemID;

				isMarkChangedByProgram = false;
			}
		}

		/// <summary>
		/// 物品符号ID
		/// </summary>
		public uint ArticleMarkID 
		{ 
			get
			{
				uint ID = this.markComboBox.SelectedID;
				GC.KeepAlive(this);
				return ID;
			}
			set
			{
				isMarkChangedByProgram = true;
				
				// The group is assigned before SelectedID because group handling replaces the mark
				// list and resets it to index 0, which would discard a mark chosen first.
				if(this.articleMarkSetting.Infos.Contains(value))
				{
					this.ArticleGroupID = this.articleMarkSetting.Infos[value].GroupID;
					this.markComboBox.SelectedID = value;
				}
				else if (value == uint.MaxValue)
				{
					this.ArticleGroupID = uint.MaxValue;
					this.markComboBox.SelectedID = uint.MaxValue;
					this.groupComboBox.SelectedIndex = -1;
				}
				else
				{
					// An unknown ID only moves the group to "Unset" (or the first group, see the
					// ArticleGroupID setter). The mark combo selection is not set directly.
					this.ArticleGroupID = uint.MaxValue;
				}
				
				isMarkChangedByProgram = false;
			}
		}

		/// <summary>
		/// 物品符号グループID
		/// </summary>
		public uint ArticleGroupID
		{
			get
			{
				// The result depends on the selected entry: no selection gives uint.MaxValue, the
				// "Unset" string gives 0, and a group gives its ID. For items ["Unset", group ID
				// 5], index 1 gives 5 and index 0 gives 0.
				if (groupComboBox.SelectedIndex < 0)
				{
					GC.KeepAlive(this);
					return uint.MaxValue;
				}
				var agroup = (((System.Collections.ArrayList)(groupComboBox.Items))[groupComboBox.SelectedIndex])as ArticleMarkGroup;
								
				if (agroup == null)
				{
					GC.KeepAlive(this);
					return invalidArticleMarkID;
				}
				else
				{
					uint ID = agroup.ID;
					GC.KeepAlive(this);
					return ID;
				}
			}
			set
			{
				// The loop starts at 1 because entry 0 is the "Unset" string and would fail the
				// cast.
				for (int i=1; i<((System.Collections.ArrayList)(groupComboBox.Items)).Count; i++)
				{
					if (value == ((ArticleMarkGroup)(((System.Collections.ArrayList)(groupComboBox.Items))[i])).ID)
					{
						// On a match, the caller's flag value is restored rather than cleared.
						bool wasChangedByProgram = isMarkChangedByProgram;
						isMarkChangedByProgram = true;
						groupComboBox.SelectedIndex = i;
						isMarkChangedByProgram = wasChangedByProgram;
						return;
					}
				}

				isMarkChangedByProgram = true;

				// When no group matches, the fallback is uint.MaxValue → "Unset"; any other ID →
				// the first group, or -1 if there are no groups. The group handler is then called
				// directly, and the flag ends false whatever it was before.
				if (value == uint.MaxValue)
				{
					groupComboBox.SelectedIndex = 0;
				}
				else if (((System.Collections.ArrayList)(groupComboBox.Items)).Count > 1)
				{
					groupComboBox.SelectedIndex = 1;
				}
				else
				{
					groupComboBox.SelectedIndex = -1;
				}
				
				GroupComboBox_SelectedIndexChanged(null, null);
					
				isMarkChangedByProgram = false;
			}
		}

		public bool IsMarkChangedByProgram
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return isMarkChangedByProgram; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { isMarkChangedByProgram = value; }
		}

		public bool IsEmptyMark 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				// This returns true when a registered mark's detail equals the empty detail, or
				// when the ID is 0. An unregistered ID, including uint.MaxValue, gives false.
				if (articleMarkSetting.Infos.Contains(ArticleMarkID))
				{
					if(!articleMarkSetting.Infos[ArticleMarkID].Detail.Equals(ArticleMarkDetail.CreateEmptyMarkDetail()))
					{
						//記号が空白以外なので許可
						return false;
					}
					
					GC.KeepAlive(this);
					//記号データが登録済みで空白ならば不許可
					return true;
				}
				else if(ArticleMarkID == invalidArticleMarkID)
				{
					//初期値から変更が無いので無効と判断
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// 物品符号描画の有無
		/// </summary>
		public bool MarkChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				bool isChecked = markCheckBox.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				// The checkbox is assigned only when the value differs.
				if (MarkChecked != value)
				{
					markCheckBox.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}
		

		/// <summary>
		/// 物品符号の選択が直前と替わったか
		/// </summary>
		public bool IsMarkSelectChanged 
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return selectChanged; }
		}


		/// <summary>
		/// Sポイントトランスファボタン物品符号
		/// </summary>
		public bool SpuitButtonChecked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get 
			{
				bool isChecked = spuitButton.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				spuitButton.Checked = value;
				GC.KeepAlive(this);
			}
		}

	

		#region ICommandChildPanel member
		/// <summary>
		/// パラメータ読み込み
		/// </summary>
		public virtual void AcquireParameters()
		{
			isMarkChangedByProgram = true;
			
			const string markEnableStr = "Cmd.Facility.ArticleMarkCreatePanel.MarkEnable";
			// The mark defaults to enabled when the key is missing.
			MarkChecked = command.Settings.GetBoolean(markEnableStr, true);
			
			const string markIDStr = "Cmd.Facility.ArticleMarkCreatePanel.ArticleMarkID";
			bool hasKey = command.Settings.ContainsKey(markIDStr);
			const string valueIDStr = "Cmd.Facility.ArticleMarkCreatePanel.ArticleMarkID";
			uint id = command.Settings.GetUInt32(valueIDStr, 0);
			// The fallback applies only when the key is absent and the default 0 is not
			// registered. It takes the first ID of the first group with a non-empty Order: for
			// groups A (empty) and B [7, 9], id becomes 7. If no group has any ID, it becomes 0. A
			// stored but unregistered ID is passed through unchanged.
			if (!(articleMarkSetting.Infos.Contains(id)) && hasKey == false)
			{
				//ArticleMarkIDが未登録でデータ上に無い時は順序最初のIDに置く
				bool found = false;
				foreach(var group in articleMarkSetting.GetGroupList())
				{
					foreach(var markID in group.Order)
					{
						id = markID;
						found = true;
						break;
					}
					if (found)
						break;
				}
				
				if (!found)
					id = invalidArticleMarkID;
			}
			ArticleMarkID = id;
			isMarkChangedByProgram = false;
		}

		/// <summary>
		/// パラメータ書き出し
		/// </summary>
		public virtual void UpdateParameters()
		{
			// When no mark is selected (uint.MaxValue), neither value is written, so the stored
			// settings keep their previous values.
			if (ArticleMarkID != uint.MaxValue)
			{
				const string markEnableStr = "Cmd.Facility.ArticleMarkCreatePanel.MarkEnable";
				command.Settings.set_Boolean(markEnableStr, MarkChecked);
				
				const string markIDStr = "Cmd.Facility.ArticleMarkCreatePanel.ArticleMarkID";
				command.Settings.set_UInt32(markIDStr, ArticleMarkID);
			}
			GC.KeepAlive(this);
		}
		#endregion

		#region イベント処理
		private void MarkComboBox_SelectedChanged(object sender, EventArgs e)
		{
			// Handlers read IsMarkSelectChanged as true only during this call.
			selectChanged = true;
			raise_ParamChanged(this, null);
			selectChanged = false;
		}

		private void ConfigureButton_ButtonClick(object sender, EventArgs e)
		{
			raise_ConfigureClick(this, null);
		}

		private void GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A cleared selection (-1) leaves the mark combo untouched.
			if(groupComboBox.SelectedIndex < 0)
			{
				GC.KeepAlive(this);
				return;
			}

			// Only an entry whose exact type is ArticleMarkGroup counts, so the "Unset" string
			// disables the mark combo and empties its list.
			bool isAvaliableItem = groupComboBox.SelectedIndex < ((System.Collections.ArrayList)(groupComboBox.Items)).Count
				&& ((System.Collections.ArrayList)(groupComboBox.Items))[groupComboBox.SelectedIndex].GetType() == typeof(ArticleMarkGroup)
				;
			
			markComboBox.Enabled = isAvaliableItem && MarkChecked;
			label1.Enabled = (isAvaliableItem && MarkChecked) ? true : false;

			if(isAvaliableItem)
			{
				var setting = this.articleMarkSetting;
				// ArticleGroupID reads the same selected entry, so this loads that group's marks.
				this.markComboBox.ArticleMarkInfoList = setting.GetInfoList(this.ArticleGroupID);
			}
			else
			{
				this.markComboBox.ArticleMarkInfoList = null;
			}
				
			// The mark selection always resets to the first item, so a caller wanting a specific
			// mark must set it afterwards.
			markComboBox.SelectedIndex = 0;
			
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 親属性の セの略符号 変更の通知の受取
		/// </summary>
		public void OnSubscriptAlignmentChanged(object sender, EventArgs e)
		{
			// Only a style panel sender is handled; its subscript alignment becomes the mark
			// combo's base alignment.
			var stylePanel = sender as ArticleMarkCreateStylePanel;
			if (stylePanel != null)
			{
				Alignment value = stylePanel.SubscriptAlignment;
				
				this.markComboBox.SetBaseAlignment(value);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Comboboxの更新
		/// </summary>
		public void UpdateMarkComboBox(uint ConstructionID)
		{
			this.markComboBox.CurrentConstructionID = ConstructionID;
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Comboboxの更新
		/// </summary>
		public void MarkComboBoxReNew(object sender, EventArgs e)
		{
			// The combo box is refreshed only while a mark is selected. The sender's type decides
			// whether a construction ID or a free-form detail is pushed.
			if (this.ArticleMarkID != uint.MaxValue)
			{
				var createDetailPanel = sender as ArticleMarkCreateConstructPanel;
				if (createDetailPanel != null)
				{
					//構成に応じて物品符号を作るページ
					this.markComboBox.CurrentConstructionID = createDetailPanel.ConstructionID;
				}
				var markDetailPanel = sender as ArticleMarkDetailPanel;
				if (markDetailPanel != null)
				{
					//フリーで記号を作るページ
					this.markComboBox.CurrentArticleMarkDetail = markDetailPanel.Detail;
				}
			}
			GC.KeepAlive(this);
		}
		
		#endregion

		#region spuit
		private void SpuitButton_Click(object sender, EventArgs e)
		{
			raise_SpuitButtonClick(this, null);
		}
		
		/// <summary>
		/// Spuitボタンをコードから押下を再現
		/// </summary>
		public void ClickSpuitButton()
		{
			// This raises SpuitButtonClick with this panel as sender, exactly as a user click
			// does.
			SpuitButton_Click(this, null);			
		}
		#endregion

		private void MarkCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			groupComboBox.Enabled = MarkChecked;
			bool isNotUndef = true;
			// The mark combo and label are enabled only when drawing is on and the mark ID is
			// neither 0 nor uint.MaxValue. The group combo simply follows the checkbox.
			if(MarkChecked && ArticleMarkID != invalidArticleMarkID && ArticleMarkID != uint.MaxValue)
			{
				label1.Enabled = true;
				isNotUndef = true;
			}
			else
			{
				label1.Enabled = false;
				isNotUndef = false;
			}
			markComboBox.Enabled = isNotUndef;
			// ParamChanged is raised with IsMarkSelectChanged false, and is skipped when no mark
			// is selected.
			if(ArticleMarkID != uint.MaxValue)
			{
				selectChanged = false;
				raise_ParamChanged(this, null);
			}
		}
	}
}
