/*
 * A WinForms user control gives a compact front end to settings owned by eight panels passed into
 * the constructor: mark selection, process mode, detail, construction division, style, size,
 * display type and format. Most getters read straight from those panels, and most setters update
 * both the on-screen control and the panel. Change handlers push user edits back to the panels,
 * but most of them skip the write while the initializing flag is raised during construction.
 * UpdateControls decides which control groups are enabled from the current process mode and the
 * mark state. Configure, alignment and add-setting clicks are passed to subscribers through public
 * events.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;		// for ElectricWire
using ValleLia.Forms;				//for ControlPaint
using ValleLia.Math;
using ElectricWire = ValleLia.Entities.Facility.ElectricWire;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Summary description for ArticleMarkCreateContext.
	/// </summary>
	public class ArticleMarkCreateContext : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ValueBox groupComboBox;
		private ValleLia.Forms.Controls.FlatButton configureButton;
		private ArticleMarkComboBox markComboBox;
		private ArticleMarkCreatePanel panel;
		private ValleLia.Forms.Controls.FlatButton moveMarkButton;
		private ValleLia.Forms.Controls.FlatButton addMarkButton;
		private ValleLia.Forms.Controls.FlatButton deleteMarkButton;
		private System.Windows.Forms.CheckBox reverseCheckBox;
		private ValleLia.Forms.Controls.FlatButton modifyMarkButton;
		private ValleLia.Forms.Controls.FlatButton turnMarkButton;
		private System.Windows.Forms.CheckBox markCheckBox;
		private ValleLia.Forms.Controls.FlatButton spuitButton;
		private ValleLia.Forms.Controls.ConstructDivisionComboBox constructComboBox;
		private System.Windows.Forms.CheckBox constructCheckBox;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.FlatButton alignRightBottomButton;
		private ValleLia.Forms.Controls.FlatButton alignBottomButton;
		private ValleLia.Forms.Controls.FlatButton alignLeftBottomButton;
		private ValleLia.Forms.Controls.FlatButton alignRightTopButton;
		private ValleLia.Forms.Controls.FlatButton alignTopButton;
		private ValleLia.Forms.Controls.FlatButton alignLeftTopButton;
		private ValleLia.Forms.Controls.ValueBox markSubscriptScaleComboBox;
		private ValleLia.Forms.Controls.ValueBox markScaleComboBox;
		private System.Windows.Forms.Label label3;
		private ValleLia.Forms.Controls.FlatButton sizeMarkButton;
		private ArticleMarkCreateProcessPanel panelProcess;
		private ArticleMarkCreateStylePanel panelStyle;
		/// <summary>
		/// Stored by the constructor; nothing else in this class reads it.
		/// </summary>
		private Command command;
		/// <summary>
		/// True only while the constructor loads values from the panels. Most change handlers test
		/// it so that this loading does not write the same values straight back or rebuild the mark
		/// list.
		/// </summary>
		private bool initializing = false;
		
		private ArticleMarkCreateSizePanel panelSize;
		private ArticleMarkDetailPanel panelDetail;
		private ArticleMarkCreateConstructPanel panelConstruct;
		/// <summary>
		/// Passed in by the constructor and read only by UpdateControls. When the mark box is
		/// unchecked and this is true, the detail controls are disabled.
		/// </summary>
		private bool allWiresHaveNoMark = false; //すべての設線に符号番号なしの場合
		private ArticleMarkDispTypePanel panelDispType;
		private ArticleMarkCreateFormatPanel panelFormat;
		
		private System.Windows.Forms.CheckBox subscriptReverseCheckBox;

		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox checkBoxCenterPosition;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonOnly;
		private System.Windows.Forms.CheckBox checkBoxMarkSubscriptBackground;
		private System.Windows.Forms.CheckBox checkBoxMarkBackground;
		private System.Windows.Forms.CheckBox detailCheckBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline subscriptTextBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline powerLinesTextBox;
		private System.Windows.Forms.RadioButton radioButtonEmptyFlag;
		private System.Windows.Forms.RadioButton radioButtonLinesFlag;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline earthLinesTextBox;
		
		/// <summary>
		/// Detail of the currently selected mark info. The edit boxes are reset to it whenever
		/// detailCheckBox is unchecked, and the preview shows it in that state.
		/// </summary>
		private ValleLia.Tools.ArticleMarkDetail defaultDetail;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineTextMode;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label labelMaterial;
		private ValleLia.Forms.Controls.FlatButton addSettingButton;
		private System.Windows.Forms.Label label5;
		private ValleLia.Forms.Controls.HelpIcon helpIconType;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Raised with null EventArgs when configureButton is clicked.
		/// </summary>
		public event EventHandler ConfigureClick;
		/// <summary>
		/// Raised before SubscriptAlignment changes, so handlers still read the old alignment.
		/// </summary>
		public event EventHandler SubscriptAlignmentButtonClicked;
		public event EventHandler DropDownAddSettingClickedEvent;
		public event EventHandler DropDownCopyAndAddSettingClickedEvent;
		
		/// <summary>
		/// The getter returns the panel's setting. The setter never stores value; it only rebuilds
		/// groupComboBox from value's groups, so value should be the same object the panel holds.
		/// </summary>
		public ValleLia.Tools.ArticleMarkSetting ArticleMarkSetting {
			get {
				ValleLia.Tools.ArticleMarkSetting result = this.panel.ArticleMarkSetting;
				GC.KeepAlive(this);
				return result;
			}
			set {
				int index;
				ValleLia.Tools.ArticleMarkGroup group;
				uint articleMarkID = this.ArticleMarkID;  //this function resets the ArticleMarkID!
				// Both IDs are read before Items.Clear so that the previous group and mark can be
				// selected again once the list is rebuilt.
				uint groupID = this.ArticleGroupID;
				List<ValleLia.Tools.ArticleMarkGroup> groupList = value.GetGroupList();
				this.groupComboBox.Items.Clear();
				string @default = "Unset";
				// Index 0 is always this placeholder string, and code elsewhere treats index 0 as
				// "no group" (uint.MaxValue).
				this.groupComboBox.Items.Add(@default);
				foreach (ValleLia.Tools.ArticleMarkGroup articleMarkGroup in groupList)
				{
					// Groups whose Order is empty are left out of the list.
					if (articleMarkGroup.Order.Count > 0)
					{
						this.groupComboBox.Items.Add(articleMarkGroup);
					}
				}
				if (this.groupComboBox.Items.Count > 0)
				{
					bool selected = false;
					// The loop does not break, so if several groups share an ID the last one is
					// selected. Index 0 holds the string, so the as-cast gives null there and it
					// is skipped.
					for (index = 0; index < this.groupComboBox.Items.Count; index++)
					{
						group = this.groupComboBox.Items[index] as ValleLia.Tools.ArticleMarkGroup;
						if ((group != null) && (group.ID == groupID))
						{
							this.groupComboBox.SelectedIndex = index;
							selected = true;
						}
					}
					if (!selected)
					{
						this.groupComboBox.SelectedIndex = 0;
					}
				}
				// Goes through the ArticleMarkID setter, which also selects the group the mark
				// belongs to.
				this.ArticleMarkID = articleMarkID;
			}
		}
		
		/// <summary>
		/// The getter reads the panel. The setter has three cases: a known info ID selects its
		/// group and then the mark; uint.MaxValue clears both combos; any other ID only falls back
		/// to a default group.
		/// </summary>
		public uint ArticleMarkID {
			get {
				uint result = this.panel.ArticleMarkID;
				GC.KeepAlive(this);
				return result;
			}
			set {
				if (this.ArticleMarkSetting.Infos.Contains(value))
				{
					// Group first, so the mark combo holds the right group's list before
					// SelectedID is assigned.
					this.ArticleGroupID = this.ArticleMarkSetting.Infos[value].GroupID;
					this.markComboBox.SelectedID = value;
				}
				else if (value == uint.MaxValue)
				{
					this.ArticleGroupID = uint.MaxValue;
					this.markComboBox.SelectedID = uint.MaxValue;
					// Assigned after the ArticleGroupID setter has picked the "Unset" entry, so
					// the group combo ends up with no selection at all.
					this.groupComboBox.SelectedIndex = -1;
				}
				else
				{
					// For example, with two groups listed and an unknown ID of 7, the
					// ArticleGroupID setter falls through to index 1, the first real group. The
					// mark combo is left as it is.
					this.ArticleGroupID = uint.MaxValue;
				}
			}
		}
		
		/// <summary>
		/// The setter matches value against the group items from index 1. If nothing matches,
		/// uint.MaxValue selects "Unset", otherwise the first real group is chosen when one exists,
		/// and -1 when none does.
		/// </summary>
		public uint ArticleGroupID {
			get {
				uint result = this.panel.ArticleGroupID;
				GC.KeepAlive(this);
				return result;
			}
			set {
				for (int index = 1; index < this.groupComboBox.Items.Count; index++)
				{
					// Items from index 1 on are always ArticleMarkGroup, as added by the
					// ArticleMarkSetting setter.
					if (value == (this.groupComboBox.Items[index] as ValleLia.Tools.ArticleMarkGroup).ID)
					{
						this.groupComboBox.SelectedIndex = index;
						return;
					}
				}
				if (value == uint.MaxValue)
				{
					this.groupComboBox.SelectedIndex = 0;
				}
				else if (this.groupComboBox.Items.Count > 1)
				{
					this.groupComboBox.SelectedIndex = 1;
				}
				else
				{
					this.groupComboBox.SelectedIndex = -1;
				}
				// Called explicitly on the fallback path so the mark list is reloaded for the
				// chosen group. While initializing it does nothing.
				this.GroupComboBox_SelectedIndexChanged(null, null);
			}
		}
		
		/// <summary>
		/// Each read builds a new detail from the current control values. For example, a power
		/// lines text of "2,3" goes through StringConvert.ToInt16Array.
		/// </summary>
		public ValleLia.Tools.ArticleMarkDetail Detail {
			get {
				ValleLia.Tools.ArticleMarkDetail result = new ValleLia.Tools.ArticleMarkDetail();
				result.PowerLines = StringConvert.ToInt16Array(this.powerLinesTextBox.Value);
				result.EarthLines = StringConvert.ToInt16Array(this.earthLinesTextBox.Value);
				result.EmptyPlumbing = this.radioButtonEmptyFlag.Checked;
				result.Subscript = this.subscriptTextBox.Value;
				GC.KeepAlive(this);
				return result;
			}
			set {
				// The line arrays are shown as text through StringConvert.ToString.
				this.powerLinesTextBox.Value = StringConvert.ToString(value.PowerLines);
				this.earthLinesTextBox.Value = StringConvert.ToString(value.EarthLines);

				this.radioButtonEmptyFlag.Checked = value.EmptyPlumbing;

				// Both radios are set explicitly so that exactly one reflects EmptyPlumbing.
				this.radioButtonLinesFlag.Checked = !value.EmptyPlumbing;

				this.subscriptTextBox.Value = value.Subscript;
				// An empty conversion is displayed as "0", so the boxes never stay blank after a
				// detail is loaded.
				if(string.IsNullOrEmpty(this.powerLinesTextBox.Value)) 
					this.powerLinesTextBox.Value = "0";
				if(string.IsNullOrEmpty(this.earthLinesTextBox.Value)) 
					this.earthLinesTextBox.Value = "0";
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// The setter acts only when given a different reference. It keeps value.Clone() rather
		/// than value itself, and the edit boxes are refreshed only while detail editing is off.
		/// value must not be null when it differs from the stored detail.
		/// </summary>
		public ValleLia.Tools.ArticleMarkDetail DefaultDetail {
			get {
				return this.defaultDetail;
			}
			set {
				if (value != this.defaultDetail)
				{
					this.defaultDetail = value.Clone();
					if (!this.detailCheckBox.Checked)
					{
						this.Detail = value;
					}
				}
			}
		}
		
		/// <summary>
		/// The panels supply the starting state. All panel fields are assigned before any property
		/// setter runs, because those setters and UpdateControls dereference the panels.
		/// </summary>
		public ArticleMarkCreateContext(Command command,
			ArticleMarkCreatePanel panel,
			ArticleMarkCreateProcessPanel panelProcess, ArticleMarkDetailPanel panelDetail, 
			ArticleMarkCreateConstructPanel panelConstruct,
			ArticleMarkCreateStylePanel panelStyle,  
			ArticleMarkCreateSizePanel panelSize, 
			ArticleMarkDispTypePanel panelDispType,
			ArticleMarkCreateFormatPanel panelFormat,
			ValleLia.Tools.ConstructDivisionSetting setting, 
			ValleLia.Tools.PatternsEx pattarns,
			bool allWiresHaveNoMark/*添付するすべての設線に符号番号設定なし*/
		)
		{
			// This call is required by the Windows.Forms Designer.
			bool success = false;	// clean up so Dispose() is called if there's an exception

			try 
			{
				InitializeComponent();

				// Runs right after InitializeComponent, so every designer-created child control
				// already exists.
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// Raised so that handlers fired by the assignments below do not write values back
				// to the panels.
				this.initializing = true;
				this.command = command;
				this.allWiresHaveNoMark = allWiresHaveNoMark;
				this.panel = panel;
				this.panelStyle = panelStyle;
				this.panelSize = panelSize;
				this.panelDetail = panelDetail;
				this.panelConstruct = panelConstruct;
				this.panelProcess = panelProcess;
				this.panelDispType = panelDispType;
				this.panelFormat = panelFormat;

				this.defaultDetail = panelDetail.DefaultDetail;
				// The MarkChecked setter calls its handler directly, whatever initializing is, so
				// the panel fields must already be set here.
				this.MarkChecked = panel.MarkChecked;
				this.markComboBox.SetBaseAlignment(panelStyle.SubscriptAlignment);
				// Rebuilds the group list. The group handler fired by this is a no-op while
				// initializing.
				this.ArticleMarkSetting = panel.ArticleMarkSetting;					
				// Since the group handler is skipped during initialization, the mark list is
				// filled by hand just below.
				this.ArticleGroupID = panel.ArticleGroupID;					
				// An ArticleMarkID of 0 leaves the mark combo with no list.
				if (panel.ArticleMarkID != 0)
				{
					this.markComboBox.ArticleMarkInfoList = this.ArticleMarkSetting.GetInfoList(this.ArticleGroupID);
				}
				else
				{
					this.markComboBox.ArticleMarkInfoList = null;
				}
				this.markComboBox.ConstructDivisionSetting = setting;
				this.markComboBox.Patterns = pattarns;
				this.ArticleMarkID = panel.ArticleMarkID;
				
				// The Radio setter checks the matching mode button and runs UpdateControls.
				this.Radio = panelProcess.Radio;
				this.CenterPosition = panelProcess.CenterPosition;
				this.OnlyView = panelDispType.OnlyView;
				
				// DetailCheckBox_Click is not guarded by initializing, so changing this box runs
				// it here.
				this.detailCheckBox.Checked = panelDetail.IsCheckedDetail;
				this.markComboBox.CurrentArticleMarkDetail = panelDetail.Detail;
				this.labelMaterial.Text = panelDetail.MaterialName;

				this.radioButtonLinesFlag.Enabled = this.detailCheckBox.Checked;
				this.radioButtonLinesFlag.Checked = !panelDetail.IsCheckedEmptyFlag;
				
				this.radioButtonEmptyFlag.Enabled = this.detailCheckBox.Checked;
				this.radioButtonEmptyFlag.Checked = panelDetail.IsCheckedEmptyFlag;
			
				// Preset choices for both line-count combos. Entries such as "2,2" are parsed as
				// Int16 arrays by the Detail getter.
				string[] items = {"0","1","2","3","2,2","2,3"};

				this.powerLinesTextBox.Items.AddRange(items);
				this.earthLinesTextBox.Items.AddRange(items);

				this.powerLinesTextBox.Enabled = (this.detailCheckBox.Checked && !panelDetail.IsCheckedEmptyFlag);
				// Text is assigned while initializing is true, so the ValueChanged handlers do not
				// push a detail to panelDetail.
				this.powerLinesTextBox.Text = panelDetail.PowerLines;
				this.earthLinesTextBox.Enabled = (this.detailCheckBox.Checked && !panelDetail.IsCheckedEmptyFlag);
				this.earthLinesTextBox.Text = panelDetail.EarthLines;

				this.subscriptTextBox.Text = panelDetail.SubScript;
			
				this.ConstructChecked = panelConstruct.ConstructChecked;
				this.constructComboBox.Patterns = pattarns;
				this.constructComboBox.ConstructDivisionSetting = setting;
				// A ConstructionID of 0 means no construction division, so nothing is selected.
				if (panelConstruct.ConstructionID == 0)
				{
					this.constructComboBox.SelectedIndex = -1;
				}
				else
				{
					this.constructComboBox.SelectedID = panelConstruct.ConstructionID;
				}
			
				// These setters write to the panels values that came from those same panels, which
				// leaves the panels unchanged.
				this.SubscriptAlignment = panelStyle.SubscriptAlignment;
				this.Reverse = panelStyle.Reverse;
				this.SubscriptReverse = panelStyle.SubscriptReverse;
				
				// The scales are stored as fractions and shown as percentages. For example, 0.8 is
				// displayed as 80.
				this.MarkScale = panelSize.MarkScale;
				this.MarkSubscriptScale = panelSize.MarkSubscriptScale;
				
			    string valueListName = "Percent";
			    // A value list that is missing leaves the scale combos without preset items. The
			    // typed value from MarkScale is still shown.
			    ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists[valueListName];
			    if(list != null) {
			        this.markScaleComboBox.Items.AddRange(list.GetValueArray());
			        this.markSubscriptScaleComboBox.Items.AddRange(list.GetValueArray());
			    }
			    
			    string valueListName2 = "TextBaseAngleMode";
			    ValleLia.Tools.ValueList list2 = ValleLia.Application.ValueLists[valueListName2];
			    if(list2 != null) {
			        // The combo lists display names, and the SubscriptAngleMode getter maps the
			        // chosen name back to a value through this same list.
			        this.comboBoxWithHeadlineTextMode.Items.AddRange(list2.GetNameArray());
			    }

			    this.MarkBackground = panelFormat.MarkBackground;
			    this.MarkSubscriptBackground = panelFormat.MarkSubscriptBackground;
			    // Must come after the items are added, because the setter checks the found index
			    // against Items.Count.
			    this.SubscriptAngleMode = panelFormat.SubscriptAngleMode;
			    
				this.UpdateControls();
				ValleLia.Application.ToolTip.Set(this.spuitButton, "ArticleMarkCreateContext.SpuitButton", 2);
				this.initializing = false;
				
				success = true;
			}
			finally 
			{
				// On an exception the base control is disposed, and the exception still propagates
				// to the caller.
				if (!success)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// components is disposed only when disposing is true. base.Dispose runs in a finally
		/// block, so it runs even if components.Dispose throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try
				{
					if (components != null) 
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else base.Dispose(false);
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer layout and event wiring. radioButtonLinesFlag has no handler of its own; it is
		/// observed through RadioButtonEmptyFlag_CheckedChanged, which fires when the paired radio
		/// unchecks.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkCreateContext));
			this.label1 = new System.Windows.Forms.Label();
			this.groupComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.configureButton = new ValleLia.Forms.Controls.FlatButton();
			this.moveMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.addMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.deleteMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.modifyMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.turnMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.markCheckBox = new System.Windows.Forms.CheckBox();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.constructComboBox = new ValleLia.Forms.Controls.ConstructDivisionComboBox();
			this.constructCheckBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.alignRightBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignLeftBottomButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignRightTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.alignLeftTopButton = new ValleLia.Forms.Controls.FlatButton();
			this.markSubscriptScaleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.markScaleComboBox = new ValleLia.Forms.Controls.ValueBox();
			this.label3 = new System.Windows.Forms.Label();
			this.sizeMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.subscriptReverseCheckBox = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.checkBoxCenterPosition = new System.Windows.Forms.CheckBox();
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.radioButtonOnly = new System.Windows.Forms.RadioButton();
			this.checkBoxMarkSubscriptBackground = new System.Windows.Forms.CheckBox();
			this.checkBoxMarkBackground = new System.Windows.Forms.CheckBox();
			this.detailCheckBox = new System.Windows.Forms.CheckBox();
			this.subscriptTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.powerLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButtonEmptyFlag = new System.Windows.Forms.RadioButton();
			this.radioButtonLinesFlag = new System.Windows.Forms.RadioButton();
			this.earthLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxWithHeadlineTextMode = new ValleLia.Forms.Controls.ValueBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.labelMaterial = new System.Windows.Forms.Label();
			this.addSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.label5 = new System.Windows.Forms.Label();
			this.helpIconType = new ValleLia.Forms.Controls.HelpIcon();
			this.markComboBox = new ArticleMarkComboBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupComboBox
			// 
			resources.ApplyResources(this.groupComboBox, "groupComboBox");
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.groupComboBox.SelectedIndexChanged += new System.EventHandler(this.GroupComboBox_SelectedIndexChanged);
			// 
			// configureButton
			// 
			resources.ApplyResources(this.configureButton, "configureButton");
			this.configureButton.FlatStyle = false;
			this.configureButton.Name = "configureButton";
			this.configureButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.configureButton.ButtonClick += new System.EventHandler(this.ConfigureButton_ButtonClick);
			// 
			// moveMarkButton
			// 
			resources.ApplyResources(this.moveMarkButton, "moveMarkButton");
			this.moveMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Move";
			this.moveMarkButton.LargeImage = true;
			this.moveMarkButton.Name = "moveMarkButton";
			this.moveMarkButton.ShowImage = true;
			this.moveMarkButton.Vertical = true;
			this.moveMarkButton.ButtonClick += new System.EventHandler(this.MoveMarkButton_ButtonClick);
			// 
			// addMarkButton
			// 
			resources.ApplyResources(this.addMarkButton, "addMarkButton");
			this.addMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Add";
			this.addMarkButton.LargeImage = true;
			this.addMarkButton.Name = "addMarkButton";
			this.addMarkButton.ShowImage = true;
			this.addMarkButton.Vertical = true;
			this.addMarkButton.ButtonClick += new System.EventHandler(this.AddMarkButton_ButtonClick);
			// 
			// deleteMarkButton
			// 
			resources.ApplyResources(this.deleteMarkButton, "deleteMarkButton");
			this.deleteMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Delete";
			this.deleteMarkButton.LargeImage = true;
			this.deleteMarkButton.Name = "deleteMarkButton";
			this.deleteMarkButton.ShowImage = true;
			this.deleteMarkButton.Vertical = true;
			this.deleteMarkButton.ButtonClick += new System.EventHandler(this.DeleteMarkButton_ButtonClick);
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Checked = true;
			this.reverseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			this.reverseCheckBox.CheckedChanged += new System.EventHandler(this.ReverseCheckBox_CheckedChanged);
			// 
			// modifyMarkButton
			// 
			resources.ApplyResources(this.modifyMarkButton, "modifyMarkButton");
			this.modifyMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Modify";
			this.modifyMarkButton.LargeImage = true;
			this.modifyMarkButton.Name = "modifyMarkButton";
			this.modifyMarkButton.ShowImage = true;
			this.modifyMarkButton.Vertical = true;
			this.modifyMarkButton.ButtonClick += new System.EventHandler(this.ModifyMarkButton_Click);
			// 
			// turnMarkButton
			// 
			resources.ApplyResources(this.turnMarkButton, "turnMarkButton");
			this.turnMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Turn";
			this.turnMarkButton.LargeImage = true;
			this.turnMarkButton.Name = "turnMarkButton";
			this.turnMarkButton.ShowImage = true;
			this.turnMarkButton.Vertical = true;
			this.turnMarkButton.ButtonClick += new System.EventHandler(this.TurnMarkButton_Click);
			// 
			// markCheckBox
			// 
			resources.ApplyResources(this.markCheckBox, "markCheckBox");
			this.markCheckBox.Checked = true;
			this.markCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.markCheckBox.Name = "markCheckBox";
			this.markCheckBox.UseVisualStyleBackColor = true;
			this.markCheckBox.CheckedChanged += new System.EventHandler(this.MarkCheckBox_CheckedChanged);
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_Click);
			// 
			// constructComboBox
			// 
			resources.ApplyResources(this.constructComboBox, "constructComboBox");
			this.constructComboBox.Name = "constructComboBox";
			this.constructComboBox.SelectedIndexChanged += new System.EventHandler(this.ConstructComboBox_SelectedIndexChanged);
			// 
			// constructCheckBox
			// 
			resources.ApplyResources(this.constructCheckBox, "constructCheckBox");
			this.constructCheckBox.Checked = true;
			this.constructCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.constructCheckBox.Name = "constructCheckBox";
			this.constructCheckBox.UseVisualStyleBackColor = true;
			this.constructCheckBox.CheckedChanged += new System.EventHandler(this.ConstructCheckBox_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// alignRightBottomButton
			// 
			resources.ApplyResources(this.alignRightBottomButton, "alignRightBottomButton");
			this.alignRightBottomButton.ButtonImageKey = "ArticleMarkAlignVRightBottom";
			this.alignRightBottomButton.Name = "alignRightBottomButton";
			this.alignRightBottomButton.ShowImage = true;
			this.alignRightBottomButton.ShowText = false;
			this.alignRightBottomButton.ButtonClick += new System.EventHandler(this.AlignRightBottomButton_Click);
			// 
			// alignBottomButton
			// 
			resources.ApplyResources(this.alignBottomButton, "alignBottomButton");
			this.alignBottomButton.ButtonImageKey = "ArticleMarkAlignVBottom";
			this.alignBottomButton.Name = "alignBottomButton";
			this.alignBottomButton.ShowImage = true;
			this.alignBottomButton.ShowText = false;
			this.alignBottomButton.ButtonClick += new System.EventHandler(this.AlignBottomButton_Click);
			// 
			// alignLeftBottomButton
			// 
			resources.ApplyResources(this.alignLeftBottomButton, "alignLeftBottomButton");
			this.alignLeftBottomButton.ButtonImageKey = "ArticleMarkAlignVLeftBottom";
			this.alignLeftBottomButton.Name = "alignLeftBottomButton";
			this.alignLeftBottomButton.ShowImage = true;
			this.alignLeftBottomButton.ShowText = false;
			this.alignLeftBottomButton.ButtonClick += new System.EventHandler(this.AlignLeftBottomButton_Click);
			// 
			// alignRightTopButton
			// 
			resources.ApplyResources(this.alignRightTopButton, "alignRightTopButton");
			this.alignRightTopButton.ButtonImageKey = "ArticleMarkAlignVRightTop";
			this.alignRightTopButton.Name = "alignRightTopButton";
			this.alignRightTopButton.ShowImage = true;
			this.alignRightTopButton.ShowText = false;
			this.alignRightTopButton.ButtonClick += new System.EventHandler(this.AlignRightTopButton_Click);
			// 
			// alignTopButton
			// 
			resources.ApplyResources(this.alignTopButton, "alignTopButton");
			this.alignTopButton.ButtonImageKey = "ArticleMarkAlignVTop";
			this.alignTopButton.Name = "alignTopButton";
			this.alignTopButton.ShowImage = true;
			this.alignTopButton.ShowText = false;
			this.alignTopButton.ButtonClick += new System.EventHandler(this.AlignTopButton_Click);
			// 
			// alignLeftTopButton
			// 
			resources.ApplyResources(this.alignLeftTopButton, "alignLeftTopButton");
			this.alignLeftTopButton.ButtonImageKey = "ArticleMarkAlignVLeftTop";
			this.alignLeftTopButton.Name = "alignLeftTopButton";
			this.alignLeftTopButton.ShowImage = true;
			this.alignLeftTopButton.ShowText = false;
			this.alignLeftTopButton.ButtonClick += new System.EventHandler(this.AlignLeftTopButton_Click);
			// 
			// markSubscriptScaleComboBox
			// 
			resources.ApplyResources(this.markSubscriptScaleComboBox, "markSubscriptScaleComboBox");
			this.markSubscriptScaleComboBox.Name = "markSubscriptScaleComboBox";
			this.markSubscriptScaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.markSubscriptScaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.markSubscriptScaleComboBox.ValueChanged += new System.EventHandler(this.MarkSubscriptScaleComboBox_ValueChanged);
			// 
			// markScaleComboBox
			// 
			resources.ApplyResources(this.markScaleComboBox, "markScaleComboBox");
			this.markScaleComboBox.Name = "markScaleComboBox";
			this.markScaleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.markScaleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.markScaleComboBox.ValueChanged += new System.EventHandler(this.MarkScaleComboBox_ValueChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// sizeMarkButton
			// 
			resources.ApplyResources(this.sizeMarkButton, "sizeMarkButton");
			this.sizeMarkButton.ButtonImageKey = "Cmd.Electric.ArticleMarkCreate.Size";
			this.sizeMarkButton.LargeImage = true;
			this.sizeMarkButton.Name = "sizeMarkButton";
			this.sizeMarkButton.ShowImage = true;
			this.sizeMarkButton.Vertical = true;
			this.sizeMarkButton.ButtonClick += new System.EventHandler(this.SizeMarkButton_Click);
			// 
			// subscriptReverseCheckBox
			// 
			resources.ApplyResources(this.subscriptReverseCheckBox, "subscriptReverseCheckBox");
			this.subscriptReverseCheckBox.Checked = true;
			this.subscriptReverseCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.subscriptReverseCheckBox.Name = "subscriptReverseCheckBox";
			this.subscriptReverseCheckBox.UseVisualStyleBackColor = true;
			this.subscriptReverseCheckBox.CheckedChanged += new System.EventHandler(this.SubscriptReverseCheckBox_CheckedChanged);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// checkBoxCenterPosition
			// 
			resources.ApplyResources(this.checkBoxCenterPosition, "checkBoxCenterPosition");
			this.checkBoxCenterPosition.Name = "checkBoxCenterPosition";
			this.checkBoxCenterPosition.CheckedChanged += new System.EventHandler(this.CheckBoxCenterPosition_CheckedChanged);
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButtonAll_CheckedChanged);
			// 
			// radioButtonOnly
			// 
			resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
			this.radioButtonOnly.Name = "radioButtonOnly";
			this.radioButtonOnly.UseVisualStyleBackColor = true;
			this.radioButtonOnly.CheckedChanged += new System.EventHandler(this.RadioButtonOnly_CheckedChanged);
			// 
			// checkBoxMarkSubscriptBackground
			// 
			resources.ApplyResources(this.checkBoxMarkSubscriptBackground, "checkBoxMarkSubscriptBackground");
			this.checkBoxMarkSubscriptBackground.Name = "checkBoxMarkSubscriptBackground";
			this.checkBoxMarkSubscriptBackground.CheckedChanged += new System.EventHandler(this.CheckBoxMarkSubscriptBackground_CheckedChanged);
			// 
			// checkBoxMarkBackground
			// 
			resources.ApplyResources(this.checkBoxMarkBackground, "checkBoxMarkBackground");
			this.checkBoxMarkBackground.Name = "checkBoxMarkBackground";
			this.checkBoxMarkBackground.CheckedChanged += new System.EventHandler(this.CheckBoxMarkBackground_CheckedChanged);
			// 
			// detailCheckBox
			// 
			resources.ApplyResources(this.detailCheckBox, "detailCheckBox");
			this.detailCheckBox.Checked = true;
			this.detailCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.detailCheckBox.Name = "detailCheckBox";
			this.detailCheckBox.UseVisualStyleBackColor = true;
			this.detailCheckBox.CheckedChanged += new System.EventHandler(this.DetailCheckBox_Click);
			// 
			// subscriptTextBox
			// 
			resources.ApplyResources(this.subscriptTextBox, "subscriptTextBox");
			this.subscriptTextBox.MaxLength = 32766;
			this.subscriptTextBox.Name = "subscriptTextBox";
			this.subscriptTextBox.ValueChanged += new System.EventHandler(this.SubscriptTextBox_ValueChanged);
			// 
			// powerLinesTextBox
			// 
			resources.ApplyResources(this.powerLinesTextBox, "powerLinesTextBox");
			this.powerLinesTextBox.MaxLength = 32766;
			this.powerLinesTextBox.Name = "powerLinesTextBox";
			this.powerLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.powerLinesTextBox.ValueChanged += new System.EventHandler(this.PowerLinesTextBox_ValueChanged);
			// 
			// radioButtonEmptyFlag
			// 
			resources.ApplyResources(this.radioButtonEmptyFlag, "radioButtonEmptyFlag");
			this.radioButtonEmptyFlag.Name = "radioButtonEmptyFlag";
			this.radioButtonEmptyFlag.TabStop = true;
			this.radioButtonEmptyFlag.UseVisualStyleBackColor = true;
			this.radioButtonEmptyFlag.CheckedChanged += new System.EventHandler(this.RadioButtonEmptyFlag_CheckedChanged);
			// 
			// radioButtonLinesFlag
			// 
			resources.ApplyResources(this.radioButtonLinesFlag, "radioButtonLinesFlag");
			this.radioButtonLinesFlag.Checked = true;
			this.radioButtonLinesFlag.Name = "radioButtonLinesFlag";
			this.radioButtonLinesFlag.TabStop = true;
			this.radioButtonLinesFlag.UseVisualStyleBackColor = true;
			// 
			// earthLinesTextBox
			// 
			resources.ApplyResources(this.earthLinesTextBox, "earthLinesTextBox");
			this.earthLinesTextBox.MaxLength = 32766;
			this.earthLinesTextBox.Name = "earthLinesTextBox";
			this.earthLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.earthLinesTextBox.ValueChanged += new System.EventHandler(this.EarthLinesTextBox_ValueChanged);
			// 
			// comboBoxWithHeadlineTextMode
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineTextMode, "comboBoxWithHeadlineTextMode");
			this.comboBoxWithHeadlineTextMode.Name = "comboBoxWithHeadlineTextMode";
			this.comboBoxWithHeadlineTextMode.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineTextMode.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineTextMode_SelectedIndexChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonAll);
			this.panel1.Controls.Add(this.radioButtonOnly);
			this.panel1.Name = "panel1";
			// 
			// labelMaterial
			// 
			resources.ApplyResources(this.labelMaterial, "labelMaterial");
			this.labelMaterial.AutoEllipsis = true;
			this.labelMaterial.Name = "labelMaterial";
			// 
			// addSettingButton
			// 
			resources.ApplyResources(this.addSettingButton, "addSettingButton");
			this.addSettingButton.DropDownButton = true;
			this.addSettingButton.FlatStyle = false;
			this.addSettingButton.Name = "addSettingButton";
			this.addSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addSettingButton.ButtonClick += new System.EventHandler(this.AddSettingButton_ButtonClick);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.AutoEllipsis = true;
			this.label5.Name = "label5";
			// 
			// helpIconType
			// 
			resources.ApplyResources(this.helpIconType, "helpIconType");
			this.helpIconType.Name = "helpIconType";
			this.helpIconType.PageName = "ArticleMarkDetailPanel";
			// 
			// markComboBox
			// 
			resources.ApplyResources(this.markComboBox, "markComboBox");
			this.markComboBox.CurrentArticleMarkDetail = null;
			this.markComboBox.Name = "markComboBox";
			this.markComboBox.SelectedChanged += new System.EventHandler(this.MarkComboBox_SelectedChanged);
			// 
			// ArticleMarkCreateContext
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconType);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.addSettingButton);
			this.Controls.Add(this.labelMaterial);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.comboBoxWithHeadlineTextMode);
			this.Controls.Add(this.detailCheckBox);
			this.Controls.Add(this.subscriptTextBox);
			this.Controls.Add(this.powerLinesTextBox);
			this.Controls.Add(this.radioButtonEmptyFlag);
			this.Controls.Add(this.radioButtonLinesFlag);
			this.Controls.Add(this.earthLinesTextBox);
			this.Controls.Add(this.checkBoxMarkSubscriptBackground);
			this.Controls.Add(this.checkBoxMarkBackground);
			this.Controls.Add(this.checkBoxCenterPosition);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.subscriptReverseCheckBox);
			this.Controls.Add(this.sizeMarkButton);
			this.Controls.Add(this.markSubscriptScaleComboBox);
			this.Controls.Add(this.markScaleComboBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.alignRightBottomButton);
			this.Controls.Add(this.alignBottomButton);
			this.Controls.Add(this.alignLeftBottomButton);
			this.Controls.Add(this.alignRightTopButton);
			this.Controls.Add(this.alignTopButton);
			this.Controls.Add(this.alignLeftTopButton);
			this.Controls.Add(this.constructComboBox);
			this.Controls.Add(this.constructCheckBox);
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.markCheckBox);
			this.Controls.Add(this.turnMarkButton);
			this.Controls.Add(this.modifyMarkButton);
			this.Controls.Add(this.reverseCheckBox);
			this.Controls.Add(this.moveMarkButton);
			this.Controls.Add(this.addMarkButton);
			this.Controls.Add(this.deleteMarkButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.configureButton);
			this.Controls.Add(this.markComboBox);
			this.Name = "ArticleMarkCreateContext";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Get/Set
		/// <summary>
		/// The setter unchecks all six buttons and then checks the matching one. It also updates
		/// the mark combo's base alignment and panelStyle.
		/// </summary>
		public ValleLia.Drawing.Text.Alignment SubscriptAlignment 
		{
			get
			{
				ValleLia.Drawing.Text.Alignment result = this.panelStyle.SubscriptAlignment;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.alignLeftTopButton.Checked = false;
				this.alignTopButton.Checked = false;
				this.alignRightTopButton.Checked = false;
				this.alignLeftBottomButton.Checked = false;
				this.alignBottomButton.Checked = false;
				this.alignRightBottomButton.Checked = false;
				
				switch (value) 
				{
					case ValleLia.Drawing.Text.Alignment.LeftBottom:   this.alignLeftBottomButton.Checked = true;  break;
					case ValleLia.Drawing.Text.Alignment.Bottom: this.alignBottomButton.Checked = true;      break;
					case ValleLia.Drawing.Text.Alignment.RightBottom:  this.alignRightBottomButton.Checked = true; break;
					// Left, Center and Right have no button, so all six stay unchecked for these
					// values.
					case ValleLia.Drawing.Text.Alignment.Left:   break;
					case ValleLia.Drawing.Text.Alignment.Center: break;
					case ValleLia.Drawing.Text.Alignment.Right:  break;
					case ValleLia.Drawing.Text.Alignment.LeftTop:	     this.alignLeftTopButton.Checked = true; break;
					case ValleLia.Drawing.Text.Alignment.Top:    this.alignTopButton.Checked = true; break;
					case ValleLia.Drawing.Text.Alignment.RightTop:     this.alignRightTopButton.Checked = true; break;
				}
				this.markComboBox.SetBaseAlignment(value);
				this.panelStyle.SubscriptAlignment = value;
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// Switching the mode also runs UpdateControls, because the mode decides which control
		/// groups are enabled.
		/// </summary>
		public ArticleMarkCreateProcessPanel.RadioType Radio 
		{
			get
			{
				ArticleMarkCreateProcessPanel.RadioType result = this.panelProcess.Radio;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.addMarkButton.Checked = false;
				this.moveMarkButton.Checked = false;
				this.deleteMarkButton.Checked = false;
				this.modifyMarkButton.Checked = false;
				this.turnMarkButton.Checked = false;
				this.sizeMarkButton.Checked = false;
				switch (value) 
				{
					case ArticleMarkCreateProcessPanel.RadioType.Add:    this.addMarkButton.Checked = true; break;
					case ArticleMarkCreateProcessPanel.RadioType.Move:   this.moveMarkButton.Checked = true; break;
					case ArticleMarkCreateProcessPanel.RadioType.Delete: this.deleteMarkButton.Checked = true; break;
					case ArticleMarkCreateProcessPanel.RadioType.Modify: this.modifyMarkButton.Checked = true; break;
					case ArticleMarkCreateProcessPanel.RadioType.Turn:   this.turnMarkButton.Checked = true; break;
					case ArticleMarkCreateProcessPanel.RadioType.Size:   this.sizeMarkButton.Checked = true; break;
				}
				this.panelProcess.Radio = value;
				this.UpdateControls();
			}
		}
		
		public bool Reverse 
		{
			get
			{
				bool result = this.panelStyle.Reverse;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Changing Checked fires ReverseCheckBox_CheckedChanged, which is skipped while
				// initializing. The explicit panel write below covers that case.
				this.reverseCheckBox.Checked = value;
				this.panelStyle.Reverse = value;
				GC.KeepAlive(this);
			}
		}

		public bool SubscriptReverse 
		{
			get
			{
				bool result = this.panelStyle.SubscriptReverse;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.subscriptReverseCheckBox.Checked = value;
				this.panelStyle.SubscriptReverse = value;
				GC.KeepAlive(this);
			}
		}

		public double MarkScale 
		{
			get
			{
				double result = this.panelSize.MarkScale;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Shown as a percentage. For example, 1.25 is displayed as 125.
				// MarkScaleComboBox_ValueChanged converts back with a factor of 0.01.
				this.markScaleComboBox.ValueDouble = value*100;
				this.panelSize.MarkScale = value;
				GC.KeepAlive(this);
			}
		}

		public double MarkSubscriptScale 
		{
			get
			{
				double result = this.panelSize.MarkSubscriptScale;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// Same percentage conversion as MarkScale, applied to the subscript scale.
				this.markSubscriptScaleComboBox.ValueDouble = value*100;
				this.panelSize.MarkSubscriptScale = value;
				GC.KeepAlive(this);
			}
		}

		public bool MarkChecked 
		{
			get
			{
				bool result = this.markCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// On a change, assigning Checked raises CheckedChanged and the handler is also
				// called explicitly. It therefore runs twice, and both runs make the same panel
				// write and UpdateControls call.
				if (this.MarkChecked != value)
				{
					this.markCheckBox.Checked = value;
					this.MarkCheckBox_CheckedChanged(this, null);
				}
			}
		}
		
		public bool ConstructChecked
		{
			get
			{
				bool result = this.constructCheckBox.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// As with MarkChecked, the handler runs through the event and again explicitly.
				// Its construction-ID sync is skipped while initializing.
				if (this.ConstructChecked != value)
				{
					this.constructCheckBox.Checked = value;
					this.ConstructCheckBox_CheckedChanged(this, null);
				}
			}
		}

		public bool CenterPosition 
		{
			get
			{
				bool result = this.checkBoxCenterPosition.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.CenterPosition != value)
				{
					// Only the checkbox is set. CheckBoxCenterPosition_CheckedChanged passes the
					// value to panelProcess when not initializing.
					this.checkBoxCenterPosition.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		
		public bool OnlyView 
		{
			get
			{
				bool result = this.radioButtonOnly.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.OnlyView != value)
				{
					// Only radioButtonOnly is assigned. radioButtonAll shares panel1 with it.
					this.radioButtonOnly.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		public bool MarkBackground
		{
			get
			{
				bool result = this.checkBoxMarkBackground.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.MarkBackground != value)
				{
					// The handler copies the new state to panelFormat outside initialization.
					this.checkBoxMarkBackground.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		public bool MarkSubscriptBackground 
		{
			get
			{
				bool result = this.checkBoxMarkSubscriptBackground.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				if (this.MarkSubscriptBackground != value)
				{
					// The handler copies the new state to panelFormat outside initialization.
					this.checkBoxMarkSubscriptBackground.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The getter maps the displayed name to its list value and parses that into the enum. The
		/// setter looks up the enum name's index in the list, relying on the combo items being that
		/// list's names in the same order.
		/// </summary>
		public ElectricWire.SubscriptAngleMode SubscriptAngleMode 
		{
			get
			{
				string enumValu;
			        string valueListName = "TextBaseAngleMode";
				ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists[valueListName];
				// A missing value list or an unmatched name yields SubscriptAngleMode.None rather
				// than an exception.
				if(list == null) return ElectricWire.SubscriptAngleMode.None;
				enumValu = list.get_ValueOfName(this.comboBoxWithHeadlineTextMode.Text);
				if (string.IsNullOrEmpty(enumValu))
				{
					return ElectricWire.SubscriptAngleMode.None;
				}
				ElectricWire.SubscriptAngleMode result = StringConvert.ToEnum<ElectricWire.SubscriptAngleMode>(enumValu);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
			        string valueListName = "TextBaseAngleMode";

				ValleLia.Tools.ValueList list = ValleLia.Application.ValueLists[valueListName];
				if(list == null) return;
				int index = list.get_IndexOfValue(value.ToString());
				// An unknown value, or a list longer than the combo items, falls back to the first
				// entry.
				if ((index < 0) || (this.comboBoxWithHeadlineTextMode.Items.Count <= index))
				{
					index = 0;
				}
				this.comboBoxWithHeadlineTextMode.SelectedIndex = index;
				GC.KeepAlive(this);
			}
		}
		#endregion 

		#region from ArticleMarkCreateCommandContext
		/// <summary>
		/// Replaces the combo's division list. The old selection is kept only if construction is
		/// checked and the ID still exists; otherwise the first entry is selected.
		/// </summary>
		public void SetConstructDivisionSetting(ValleLia.Tools.ConstructDivisionSetting setting)
		{
			// Read before the new setting is assigned, since that assignment may change the
			// selection.
			uint selectedID = this.constructComboBox.SelectedID;
			this.constructComboBox.ConstructDivisionSetting = setting;
			if (this.ConstructChecked)
			{
				if (this.constructComboBox.ConstructDivisionSetting.Contains(selectedID))
				{
					this.constructComboBox.SelectedID = selectedID;
				}
				else
				{
					this.constructComboBox.SelectedIndex = 0;
				}
			}
			else
			{
				this.constructComboBox.SelectedIndex = 0;
			}
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// Returns true when constructID is not in the current setting, and in that case changes
		/// nothing. It returns false after selecting the ID. For example, an unknown ID of 5
		/// returns true.
		/// </summary>
		public bool SetConstructDivisionID(uint constructID)
		{
			if (!this.constructComboBox.ConstructDivisionSetting.Contains(constructID))
			{
			    return true;
			}
			this.constructComboBox.SelectedID = constructID;
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Reloads the mark list for the current group after a setting has been added or edited. In
		/// the add case the panel's mark ID is selected again; otherwise the selected info's detail
		/// becomes the default.
		/// </summary>
		public void UpdateDetailBySettingButtons(bool isAddButton)
		{
			this.markComboBox.ArticleMarkInfoList = this.ArticleMarkSetting.GetInfoList(this.ArticleGroupID);
			if (isAddButton)
			{
				this.ArticleMarkID = this.panel.ArticleMarkID;
			}
			else
			{
				// SelectedArticleMarkInfo must be non-null on this path.
				this.DefaultDetail = this.markComboBox.SelectedArticleMarkInfo.Detail;
				// If this changes Checked, DetailCheckBox_Click copies DefaultDetail into the edit
				// boxes.
				this.detailCheckBox.Checked = false;
			}
			// Enabled unconditionally, without the checks UpdateControls applies.
			this.EnableArticleMarkDetailControls(true);
		}
		#endregion

		/// <summary>
		/// Resets the mode-specific controls and then enables groups according to Radio. Format
		/// controls are enabled only in Add mode, and the center-position checkbox only in Add and
		/// Move.
		/// </summary>
		private void UpdateControls()
		{
			//initialize
			this.checkBoxCenterPosition.Text = "Add to the center of the wire";
			// The text and enabled state are reset on every call. Move mode replaces the text
			// below.
			this.checkBoxCenterPosition.Enabled = false;
			this.EnableFormatControls(false);
			this.labelMaterial.Text = this.panelDetail.MaterialName;
			
			//each commands
			bool fEnableArticleMarkDetail = true;
			
			//付加設線ごとにチェックが異なる場合
			if ( this.MarkChecked && (this.ArticleMarkID == 0) ){
				// The mark box is checked but no mark is chosen (ID 0), so there is no detail to
				// edit.
				fEnableArticleMarkDetail = false;
			} else if(!this.MarkChecked && this.allWiresHaveNoMark) {
				//付加設線に符号なしのものが含まれていないで、チェックボックスもない場合
				fEnableArticleMarkDetail = false;
			}
			// Unchecking raises DetailCheckBox_Click, which calls UpdateControls again. The second
			// pass finds the box already unchecked, so the recursion stops.
			if(!fEnableArticleMarkDetail) 
				this.detailCheckBox.Checked = false;

			switch (this.Radio)
			{
				case ArticleMarkCreateProcessPanel.RadioType.Add:
					this.EnableArticleMarkControls(true);
					this.EnableArticleMarkDetailControls(fEnableArticleMarkDetail);
					this.EnableConstructControls(true);
					this.EnableStyleControls(true);
					this.EnableSizeControls(true);
					this.checkBoxCenterPosition.Enabled = true;
					this.EnableDispTypeControls(false);
					this.EnableFormatControls(true);
					break;
				// In Move mode, the style, size and display-type groups follow panelStyle.Enabled,
				// and format controls stay disabled from the reset above.
				case ArticleMarkCreateProcessPanel.RadioType.Move:
					this.EnableArticleMarkControls(true);
					this.EnableArticleMarkDetailControls(fEnableArticleMarkDetail);
					this.EnableConstructControls(true);
					this.EnableStyleControls(panelStyle.Enabled);
					this.EnableSizeControls(panelStyle.Enabled);
					this.checkBoxCenterPosition.Text = "Move to the center of the track";
					this.checkBoxCenterPosition.Enabled = true;
					this.EnableDispTypeControls(panelStyle.Enabled);
					break;
				// Delete mode disables every group that can be edited.
				case ArticleMarkCreateProcessPanel.RadioType.Delete:
					this.EnableArticleMarkControls(false);
					this.EnableArticleMarkDetailControls(false);
					this.EnableConstructControls(false);
					this.EnableStyleControls(false);
					this.EnableSizeControls(false);
					this.EnableDispTypeControls(false);
					break;
				case ArticleMarkCreateProcessPanel.RadioType.Modify:
					this.EnableArticleMarkControls(true);
					this.EnableArticleMarkDetailControls(fEnableArticleMarkDetail);
					this.EnableConstructControls(true);
					this.EnableStyleControls(false);
					this.EnableSizeControls(false);
					this.EnableDispTypeControls(false);
					break;
				// Turn mode leaves only the alignment and reverse controls enabled.
				case ArticleMarkCreateProcessPanel.RadioType.Turn:
					this.EnableArticleMarkControls(false);
					this.EnableArticleMarkDetailControls(false);
					this.EnableConstructControls(false);
					this.EnableStyleControls(true);
					this.EnableSizeControls(false);
					this.EnableDispTypeControls(false);
					break;
				// Size mode enables only the scales and the display-type radios.
				case ArticleMarkCreateProcessPanel.RadioType.Size:
					this.EnableArticleMarkControls(false);
					this.EnableArticleMarkDetailControls(false);
					this.EnableConstructControls(false);
					this.EnableStyleControls(false);
					this.EnableSizeControls(true);
					this.EnableDispTypeControls(true);
					break;
			}
		}

		//付加記事突合のupdate
		private void UpdateArticleMarkControls()
		{
			// The group combo needs the mark checkbox to be both enabled and checked.
			bool fEnable = this.markCheckBox.Enabled && this.MarkChecked;
			this.groupComboBox.Enabled = fEnable;

			//何もreferしていない時
			if ( fEnable && this.ArticleMarkID != 0 && this.ArticleMarkID != uint.MaxValue )
				label1.Enabled = true;
			else 
				label1.Enabled = false;
			// The mark combo and its label also need a real mark ID, one that is neither 0 nor
			// uint.MaxValue.
			if ( fEnable && this.ArticleMarkID != 0 && this.ArticleMarkID != uint.MaxValue )
				this.markComboBox.Enabled = true;
			else
				this.markComboBox.Enabled = false;

			//付加記事の情報設定
			if(this.detailCheckBox.Checked) {
				// The preview shows the edited detail while editing is on, and the default detail
				// otherwise.
				this.markComboBox.CurrentArticleMarkDetail = this.Detail;
			} else {
				this.markComboBox.CurrentArticleMarkDetail = this.DefaultDetail;
			}
			
			GC.KeepAlive(this);
		}

		private void UpdateConstructControls()
		{
			// The construction combo is usable only when its checkbox is enabled and checked.
			this.constructComboBox.Enabled = this.constructCheckBox.Enabled && this.ConstructChecked;
			GC.KeepAlive(this);
		}

		private void EnableArticleMarkControls(bool fEnable)
		{
			// Sets the enabled state and then refreshes the dependent group and mark controls.
			this.markCheckBox.Enabled = fEnable;
			this.configureButton.Enabled = fEnable;
			this.spuitButton.Enabled = fEnable;
			this.UpdateArticleMarkControls();
		}
		//符号枠情報の有効無効
		private void EnableArticleMarkDetailControls(bool fEnable)
		{
			// Besides fEnable, each dependent control needs detailCheckBox checked. The line-count
			// combos also need the empty radio to be unchecked.
			this.detailCheckBox.Enabled = fEnable;
			this.helpIconType.Enabled = fEnable;
			
			//緊張部線式チェック
			this.radioButtonLinesFlag.Enabled = (this.detailCheckBox.Checked && fEnable);
			//無夾式チェック
			this.radioButtonEmptyFlag.Enabled = (this.detailCheckBox.Checked && fEnable);
			
			//ラジオボタン内のtextBox
			this.powerLinesTextBox.Enabled = (this.detailCheckBox.Checked && !radioButtonEmptyFlag.Checked && fEnable);
			this.earthLinesTextBox.Enabled = (this.detailCheckBox.Checked && !this.radioButtonEmptyFlag.Checked && fEnable);
				
			//注記記事
			this.subscriptTextBox.Enabled = (this.detailCheckBox.Checked && fEnable);
			
			//label
			this.label5.Enabled = (this.detailCheckBox.Checked && fEnable);
			
			this.labelMaterial.Enabled = (this.detailCheckBox.Checked && fEnable);
			this.addSettingButton.Enabled = (this.detailCheckBox.Checked && fEnable);
		}

		private void EnableConstructControls(bool fEnable)
		{
			// UpdateConstructControls then derives the combo's state from this checkbox.
			this.constructCheckBox.Enabled = fEnable;
			this.UpdateConstructControls();
		}

		private void EnableStyleControls(bool fEnable)
		{
			this.label2.Enabled = fEnable;
			this.alignLeftTopButton.Enabled = fEnable;
			this.alignTopButton.Enabled = fEnable;
			this.alignRightTopButton.Enabled = fEnable;
			this.alignLeftBottomButton.Enabled = fEnable;
			this.alignBottomButton.Enabled = fEnable;
			this.alignRightBottomButton.Enabled = fEnable;
			this.label4.Enabled = fEnable;
			this.reverseCheckBox.Enabled = fEnable;
			this.subscriptReverseCheckBox.Enabled = fEnable;
		}
		
		private void EnableSizeControls(bool fEnable)
		{
			this.label3.Enabled = fEnable;
			this.markScaleComboBox.Enabled = fEnable;
			this.markSubscriptScaleComboBox.Enabled = fEnable;
		}

		private void EnableDispTypeControls(bool fEnable)
		{
			this.radioButtonOnly.Enabled = fEnable;
			this.radioButtonAll.Enabled = fEnable;
		}
		
		private void EnableFormatControls(bool fEnable)
		{
			this.checkBoxMarkBackground.Enabled = fEnable;
			this.checkBoxMarkSubscriptBackground.Enabled = fEnable;
			this.comboBoxWithHeadlineTextMode.Enabled = fEnable;
		}
		
		#region Commands
		/// <summary>
		/// Each mode button sets Radio, which re-checks the buttons, updates panelProcess and
		/// re-enables the control groups.
		/// </summary>
		public void AddMarkButton_ButtonClick(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Add;
		}
		
		public void MoveMarkButton_ButtonClick(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Move;
		}
		
		public void DeleteMarkButton_ButtonClick(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Delete;
		}
		
		public void ModifyMarkButton_Click(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Modify;
		}
		
		public void TurnMarkButton_Click(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Turn;
		}
		
		public void SizeMarkButton_Click(object sender, EventArgs e)
		{
			this.Radio = ArticleMarkCreateProcessPanel.RadioType.Size;
		}
		
		/// <summary>
		/// Outside initialization, index 0 ("Unset") or -1 maps to uint.MaxValue. The handler then
		/// loads that group's mark infos, selects the first mark, stores the group in the panel and
		/// refreshes the enabled states.
		/// </summary>
		public void GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				uint result;
				if ((this.groupComboBox.SelectedIndex >= 0) && (this.groupComboBox.SelectedIndex != 0))
				{
					ValleLia.Forms.Controls.ValueBox valueBox = this.groupComboBox;
					result = (this.groupComboBox.Items[valueBox.SelectedIndex] as ValleLia.Tools.ArticleMarkGroup).ID;
				}
				else 
				{
					result = uint.MaxValue;
				}
				this.markComboBox.ArticleMarkInfoList = this.ArticleMarkSetting.GetInfoList(result);
				this.markComboBox.SelectedIndex = 0;
				this.panel.ArticleGroupID = result;
				this.UpdateControls();
			}
		}
		
		public void ConfigureButton_ButtonClick(object sender, EventArgs e)
		{
			// Passes the click to ConfigureClick subscribers with null EventArgs.
			if (this.ConfigureClick != null)
				this.ConfigureClick(this, null);
		}

		/// <summary>
		/// Outside initialization, the handler stores the selected mark in the panel. While
		/// construction is unchecked, the construction division follows the mark's info. The
		/// default detail becomes the mark's detail, or an empty one when no info is selected.
		/// </summary>
		public void MarkComboBox_SelectedChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				this.panel.ArticleMarkID = this.markComboBox.SelectedID;
				if (!this.ConstructChecked)
				{
					if (this.panel.ArticleMarkSetting.Infos.Contains(this.markComboBox.SelectedID))
					{
						this.constructComboBox.SelectedID = this.panel.ArticleMarkSetting.Infos[this.markComboBox.SelectedID].ConstructionID;
					}
				}
				if (this.markComboBox.SelectedArticleMarkInfo != null)
				{
					this.DefaultDetail = this.markComboBox.SelectedArticleMarkInfo.Detail;
				}
				else
				{
					this.DefaultDetail = ValleLia.Tools.ArticleMarkDetail.CreateEmptyMarkDetail();
				}
				// Whether or not the box was already unchecked, the edit boxes end up holding
				// DefaultDetail: either the DefaultDetail setter wrote it, or DetailCheckBox_Click
				// does now.
				this.detailCheckBox.Checked = false;
				this.UpdateControls();
				// Set after UpdateControls so the preview matches the reset edit boxes.
				this.markComboBox.CurrentArticleMarkDetail = this.Detail;
			}
			GC.KeepAlive(this);
		}
		
		public void ReverseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				this.panelStyle.Reverse = this.reverseCheckBox.Checked;
			}
			GC.KeepAlive(this);
		}
		
		public void SubscriptReverseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				this.panelStyle.SubscriptReverse = this.subscriptReverseCheckBox.Checked;
			}
			GC.KeepAlive(this);
		}

		public void MarkCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Not guarded by initializing, so the constructor's MarkChecked assignment also
			// reaches the panel.
			this.panel.MarkChecked = this.MarkChecked;
			this.UpdateControls();
		}

		//符号枠情報コンボボックスの"編集"で使われる
		//符号枠情報の詳細設定
		public void DetailCheckBox_Click(object sender, EventArgs e)
		{
			if(!this.detailCheckBox.Checked)
				this.Detail = this.DefaultDetail;
			this.UpdateControls();

			this.panelDetail.IsCheckedDetail = this.detailCheckBox.Checked;
			this.panelDetail.IsCheckedEmptyFlag = this.radioButtonEmptyFlag.Checked;
			this.panelDetail.UpdateDetailPanelEnable();
		}

		/// <summary>
		/// Also fires when the user picks the lines radio, because the empty radio unchecks. The
		/// line-count boxes are toggled directly, and the preview updates only while editing is on.
		/// </summary>
		public void RadioButtonEmptyFlag_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButtonEmptyFlag.Checked)
			{
				this.powerLinesTextBox.Enabled = false;
				this.earthLinesTextBox.Enabled = false;
			}
			else
			{
				this.powerLinesTextBox.Enabled = true;
				this.earthLinesTextBox.Enabled = true;
			}
			if (detailCheckBox.Checked) this.markComboBox.CurrentArticleMarkDetail = Detail;

			this.panelDetail.IsCheckedDetail = this.detailCheckBox.Checked;
			this.panelDetail.IsCheckedEmptyFlag = this.radioButtonEmptyFlag.Checked;
			this.panelDetail.UpdateDetailPanelEnable();
			GC.KeepAlive(this);
		}
		
		public void EarthLinesTextBox_ValueChanged(object sender, EventArgs e)
		{
			// The whole detail is rebuilt from the controls and stored in panelDetail. The preview
			// follows only while editing is on.
			if (!this.initializing)
			{
				this.panelDetail.Detail = this.Detail;
				if (this.detailCheckBox.Checked) this.markComboBox.CurrentArticleMarkDetail = this.Detail;
			}
			GC.KeepAlive(this);
		}
		
		public void PowerLinesTextBox_ValueChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				// Same sync as EarthLinesTextBox_ValueChanged, for the power line count.
				this.panelDetail.Detail = this.Detail;
				if (this.detailCheckBox.Checked) this.markComboBox.CurrentArticleMarkDetail = this.Detail;
			}
			GC.KeepAlive(this);
		}
		
		public void SubscriptTextBox_ValueChanged(object sender, EventArgs e)
		{
			if (!this.initializing)
			{
				// Same sync for the subscript text.
				this.panelDetail.Detail = this.Detail;
				if (this.detailCheckBox.Checked) this.markComboBox.CurrentArticleMarkDetail = this.Detail;
			}
			GC.KeepAlive(this);
		}

		public void AddSettingButton_ButtonClick(object sender, EventArgs e)
		{
			// A new drop-down is created on each click and positioned from the button's screen
			// bounds. Its two choices are passed on through this control's events.
			ArticleMarkAddSettingDropDown dropDown = new ArticleMarkAddSettingDropDown();
			System.Drawing.Size size = dropDown.Size;
			System.Drawing.Rectangle bounds = this.addSettingButton.Bounds;
			System.Drawing.Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(bounds), size);
			dropDown.Bounds = rectangle;
			dropDown.AddSettingClick += new System.EventHandler(DropDownAddSettingClicked);
			dropDown.CopyAndAddSettingClick += new System.EventHandler(DropDownCopyAndAddSettingClicked);
			dropDown.Show(this);
		}

		public void DropDownAddSettingClicked(object sender, EventArgs e)
		{
			// Passes the drop-down's EventArgs on unchanged, with this control as sender.
			if (this.DropDownAddSettingClickedEvent != null)
				this.DropDownAddSettingClickedEvent(this, e);
		}
		
		public void DropDownCopyAndAddSettingClicked(object sender, EventArgs e)
		{
			// Same relay for the copy-and-add choice.
			if (this.DropDownCopyAndAddSettingClickedEvent != null)
				this.DropDownCopyAndAddSettingClickedEvent(this, e);
		}
		
		#region ConstructControls
		public void ConstructCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// UpdateControls runs first so the construction combo's enabled state follows the
			// checkbox.
			this.UpdateControls();
			this.panelConstruct.ConstructChecked = this.ConstructChecked;
			// When construction is unchecked after loading, the division follows the selected
			// mark's info.
			if (!this.initializing && !this.ConstructChecked)
			{
				//付加記事情報によって、施工分類の設定
				if (this.panel.ArticleMarkSetting.Infos[this.markComboBox.SelectedID] != null)
				{
					this.constructComboBox.SelectedID = this.panel.ArticleMarkSetting.Infos[this.markComboBox.SelectedID].ConstructionID;
				}
			}
		}
		
		public void ConstructComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// During initialization the panel is left alone, but the line after the comment below
			// still updates the mark combo.
			if (!this.initializing)
			{
				this.panelConstruct.ConstructionID = this.constructComboBox.SelectedID;
			}
			//付加記事計算の際に施工分類の影響を用いている
			this.markComboBox.CurrentConstructionID = this.constructComboBox.SelectedID;
		}
		#endregion

		#region ArticleMarkControls
		
		#region From Special in ArticleMarkCreateCommandContext
		//特殊参照ボタルの押下による符号を選択したときの処理
		public void SpuitButton_Click(object sender, System.EventArgs e)
		{
			// The work is done by panel.ClickSpuitButton.
			panel.ClickSpuitButton();
			GC.KeepAlive(this);
		}
		#endregion
		#endregion

		#region StyleControls
		/// <summary>
		/// Each alignment button raises SubscriptAlignmentButtonClicked first and then sets
		/// SubscriptAlignment, which re-checks the buttons and updates panelStyle.
		/// </summary>
		public void AlignLeftTopButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.LeftTop;
		}
		
		public void AlignTopButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.Top;
		}
		
		public void AlignRightTopButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.RightTop;
		}
		
		public void AlignLeftBottomButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.LeftBottom;
		}
		
		public void AlignBottomButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.Bottom;
		}
		
		public void AlignRightBottomButton_Click(object sender, System.EventArgs e)
		{
			if (this.SubscriptAlignmentButtonClicked != null)
				this.SubscriptAlignmentButtonClicked(this, null);
			this.SubscriptAlignment = ValleLia.Drawing.Text.Alignment.RightBottom;
		}
		#endregion

		#region sizeControls
		public void MarkScaleComboBox_ValueChanged(object sender, System.EventArgs e)
		{
            if (!this.initializing)
			{
				// Converts the percentage back to a fraction. For example, 120 becomes 1.2.
				double markScale = this.markScaleComboBox.ValueDouble*0.01;
				this.panelSize.MarkScale = markScale;
			}
			GC.KeepAlive(this);
		}

		public void MarkSubscriptScaleComboBox_ValueChanged(object sender, System.EventArgs e)
		{
		    if (!this.initializing)
			{
				// Same percentage-to-fraction conversion for the subscript scale.
				double markSubscriptScale = this.markSubscriptScaleComboBox.ValueDouble*0.01;
				this.panelSize.MarkSubscriptScale = markSubscriptScale;
			}
			GC.KeepAlive(this);
		}
		#endregion

		public void CheckBoxCenterPosition_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this.initializing)
			{
				// Copies the checkbox state to panelProcess.
				this.panelProcess.CenterPosition = this.CenterPosition;
			}
			GC.KeepAlive(this);
		}
		
		public void RadioButtonOnly_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this.initializing)
			{
				// Writes true to OnlyView on every Checked change of this radio outside
				// initialization.
				this.panelDispType.OnlyView = true;
			}
			GC.KeepAlive(this);
		}
		
		public void RadioButtonAll_CheckedChanged(object sender, System.EventArgs e)
		{
		    if (!this.initializing) 
		    {
		        // Writes true to AllView on every Checked change of this radio outside
		        // initialization.
		        this.panelDispType.AllView = true;
		    }
			GC.KeepAlive(this);
		}

		#region FormatControls
		public void CheckBoxMarkBackground_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this.initializing)
			{
				this.panelFormat.MarkBackground = this.checkBoxMarkBackground.Checked;
			}
			GC.KeepAlive(this);
		}

		public void CheckBoxMarkSubscriptBackground_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this.initializing)
			{
				this.panelFormat.MarkSubscriptBackground = this.checkBoxMarkSubscriptBackground.Checked;
			}
			GC.KeepAlive(this);
		}
		
		public void ComboBoxWithHeadlineTextMode_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!this.initializing)
			{
				// Converts the selected name to the enum through the SubscriptAngleMode getter
				// before storing it.
				this.panelFormat.SubscriptAngleMode = this.SubscriptAngleMode;
			}
			GC.KeepAlive(this);
		}
		#endregion
		
		#endregion
	}
}
