/*
 * Provides a settings panel for the detail of an article mark: power and earth line counts, an
 * empty-plumbing flag and a subscript, all enabled by one check box. The Detail property converts
 * between the controls and an ArticleMarkDetail. DefaultDetail is what the panel shows while the
 * check box is cleared. AcquireParameters and UpdateParameters load and save these values in the
 * command's settings under a key prefix that depends on the command and on whether a create panel
 * is attached. When another panel is linked through InitContextPanel, edits, check state and
 * enable state are mirrored to it, and ArticleMarkDetailChanged is raised for both panels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;

namespace ValleLia.Commands.Electric
{
    public class ArticleMarkDetailPanel : UserControl, ICommandChildPanel
    {
		private ValleLia.Forms.Controls.ComboBoxWithHeadline powerLinesTextBox;
		private System.Windows.Forms.RadioButton radioButtonEmptyFlag;
		private System.Windows.Forms.RadioButton radioButtonLinesFlag;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline earthLinesTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline subscriptTextBox;
		private System.Windows.Forms.CheckBox checkBoxMark;
		private ValleLia.Forms.Controls.FlatButton addSettingButton;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.HelpIcon helpIconType;
		private System.Windows.Forms.Label labelMaterial;
		private System.ComponentModel.Container components = null;

        /// <summary>
        /// Supplies the ID that selects the settings key prefix and the Settings store that values
        /// are read from and written to.
        /// </summary>
        private Command command = null;

        /// <summary>
        /// Set only through SetArticleMarkPanel; when non-null, the facility key prefix is used and
        /// saving can be skipped for an unset mark ID.
        /// </summary>
        private ArticleMarkCreatePanel markPanel = null;
        /// <summary>
        /// Linked peer panel set by InitContextPanel; each edit handler copies its change to this
        /// panel when it is non-null.
        /// </summary>
        private ArticleMarkDetailPanel contextRibbon = null;

		/// <summary>
		/// Values shown while checkBoxMark is cleared; the constructor replaces a null argument
		/// with an empty detail, so it starts non-null.
		/// </summary>
		private ArticleMarkDetail defaultDetail = null;
		/// <summary>
		/// Last state applied by LockPanel, used to ignore repeated calls with the same value.
		/// </summary>
		private bool locked = false;
		#region Constructor
		#region Public Constructors
        public ArticleMarkDetailPanel(Command command, string materialName, ArticleMarkDetail markDetail)
        {
            // この呼び出しは Windows フォーム デザイナーで必要です。
            InitializeComponent();
			Text = "Symbol/Additional character";

			this.command = command;
			labelMaterial.Text = materialName;

			if (markDetail == null)
			{
				defaultDetail = ArticleMarkDetail.CreateEmptyMarkDetail();				
			}
			else
			{
				defaultDetail = markDetail;
			}
			// Both combo boxes use DropDownList style, so these are the only choices offered for
			// power and earth lines.
			string[] values = {"0", "1", "2", "3", "2,2", "2,3"};
			powerLinesTextBox.Items.AddRange(values);
			earthLinesTextBox.Items.AddRange(values);

			// Uses the argument rather than defaultDetail, so a null argument goes through the
			// setter's reset branch: both counts "0" and the empty flag selected.
			Detail = markDetail;

			GC.KeepAlive(this);
        }
		#endregion
		#endregion
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkDetailPanel));
			this.radioButtonEmptyFlag = new System.Windows.Forms.RadioButton();
			this.radioButtonLinesFlag = new System.Windows.Forms.RadioButton();
			this.checkBoxMark = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.helpIconType = new ValleLia.Forms.Controls.HelpIcon();
			this.addSettingButton = new ValleLia.Forms.Controls.FlatButton();
			this.subscriptTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.powerLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.earthLinesTextBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelMaterial = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// radioButtonEmptyFlag
			// 
			resources.ApplyResources(this.radioButtonEmptyFlag, "radioButtonEmptyFlag");
			this.radioButtonEmptyFlag.Name = "radioButtonEmptyFlag";
			this.radioButtonEmptyFlag.TabStop = true;
			this.radioButtonEmptyFlag.UseVisualStyleBackColor = true;
			this.radioButtonEmptyFlag.CheckedChanged += RadioButtonEmptyFlag_CheckedChanged;
			// 
			// radioButtonLinesFlag
			// 
			resources.ApplyResources(this.radioButtonLinesFlag, "radioButtonLinesFlag");
			this.radioButtonLinesFlag.Checked = true;
			this.radioButtonLinesFlag.Name = "radioButtonLinesFlag";
			this.radioButtonLinesFlag.TabStop = true;
			this.radioButtonLinesFlag.UseVisualStyleBackColor = true;
			// 
			// checkBoxMark
			// 
			resources.ApplyResources(this.checkBoxMark, "checkBoxMark");
			this.checkBoxMark.Checked = true;
			this.checkBoxMark.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxMark.Name = "checkBoxMark";
			this.checkBoxMark.UseVisualStyleBackColor = true;
			this.checkBoxMark.Click +=new EventHandler(CheckBoxMark_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.AutoEllipsis = true;
			this.label1.Name = "label1";
			// 
			// helpIconType
			// 
			resources.ApplyResources(this.helpIconType, "helpIconType");
			this.helpIconType.Name = "helpIconType";
			this.helpIconType.PageName = "ArticleMarkDetailPanel";
			// 
			// addSettingButton
			// 
			resources.ApplyResources(this.addSettingButton, "addSettingButton");
			this.addSettingButton.DropDownButton = true;
			this.addSettingButton.FlatStyle = false;
			this.addSettingButton.Name = "addSettingButton";
			this.addSettingButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.addSettingButton.ButtonClick += new EventHandler(this.AddSettingButton_ButtonClick);
			// 
			// subscriptTextBox
			// 
			resources.ApplyResources(this.subscriptTextBox, "subscriptTextBox");
			this.subscriptTextBox.MaxLength = 32766;
			this.subscriptTextBox.Name = "subscriptTextBox";
			this.subscriptTextBox.ValueChanged += SubscriptTextBox_ValueChanged;
			// 
			// powerLinesTextBox
			// 
			resources.ApplyResources(this.powerLinesTextBox, "powerLinesTextBox");
			this.powerLinesTextBox.MaxLength = 32766;
			this.powerLinesTextBox.Name = "powerLinesTextBox";
			this.powerLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.powerLinesTextBox.ValueChanged += new EventHandler(this.PowerLinesTextBox_ValueChanged);
			// 
			// earthLinesTextBox
			// 
			resources.ApplyResources(this.earthLinesTextBox, "earthLinesTextBox");
			this.earthLinesTextBox.MaxLength = 32766;
			this.earthLinesTextBox.Name = "earthLinesTextBox";
			this.earthLinesTextBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.earthLinesTextBox.ValueChanged += new EventHandler(this.EarthLinesTextBox_ValueChanged);
			// 
			// labelMaterial
			// 
			resources.ApplyResources(this.labelMaterial, "labelMaterial");
			this.labelMaterial.AutoEllipsis = true;
			this.labelMaterial.Name = "labelMaterial";
			// 
			// ArticleMarkDetailPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.labelMaterial);
			this.Controls.Add(this.helpIconType);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.addSettingButton);
			this.Controls.Add(this.checkBoxMark);
			this.Controls.Add(this.subscriptTextBox);
			this.Controls.Add(this.powerLinesTextBox);
			this.Controls.Add(this.radioButtonEmptyFlag);
			this.Controls.Add(this.radioButtonLinesFlag);
			this.Controls.Add(this.earthLinesTextBox);
			this.Name = "ArticleMarkDetailPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#region Properties
		public ArticleMarkDetail Detail
		{
			get
			{
				// Builds a new object from the current control values on each read, so changing
				// the returned object does not change the panel.
				ArticleMarkDetail detail = new ArticleMarkDetail();
				detail.PowerLines = StringConvert.ToInt16Array(powerLinesTextBox.Value);
				detail.EarthLines = StringConvert.ToInt16Array(earthLinesTextBox.Value);
				detail.EmptyPlumbing = radioButtonEmptyFlag.Checked;
				detail.Subscript = subscriptTextBox.Value;
                GC.KeepAlive(this);
                return detail;
            }
			set
			{
				// Reset branch for null: zero lines, empty plumbing, no subscript.
				if (value == null)
				{
					powerLinesTextBox.Value = "0";
					earthLinesTextBox.Value = "0";
					radioButtonEmptyFlag.Checked = true;
					radioButtonLinesFlag.Checked = false;
					subscriptTextBox.Value = "";
					GC.KeepAlive(this);
				}
				else
				{
					string earthLine, powerLine;
                    powerLine = String.Empty;
                    earthLine = String.Empty;

					// An empty line array is shown as "0", not as an empty string.
					if (value.PowerLines.Length > 0)
						powerLine = StringConvert.ToString(value.PowerLines);
					else
						powerLine = "0";
                    powerLinesTextBox.Value = powerLine;


					if (value.EarthLines.Length > 0)
						earthLine = StringConvert.ToString(value.EarthLines);
					else
						earthLine = "0";
                    earthLinesTextBox.Value = earthLine;


                    radioButtonEmptyFlag.Checked = value.EmptyPlumbing;
                    radioButtonLinesFlag.Checked = !value.EmptyPlumbing;
                    subscriptTextBox.Value = value.Subscript;

					// Falls back to "0" if a control ends up with an empty value after the
					// assignment above.
					if (String.IsNullOrEmpty(powerLinesTextBox.Value))
						powerLinesTextBox.Value = "0";
					if (String.IsNullOrEmpty(earthLinesTextBox.Value))
						earthLinesTextBox.Value = "0";
					GC.KeepAlive(this);
				}
			}
		}

		public ArticleMarkDetail DefaultDetail
		{
			get
			{
				return defaultDetail;
			}
			set
			{
				// No-op when the value is unchanged; otherwise the new default is also shown right
				// away if the detail check box is cleared, so a cleared panel keeps showing its
				// defaults.
				if (value.Equals(defaultDetail))
				{
					GC.KeepAlive(this);
					return;
				}

				defaultDetail = value;
				if (checkBoxMark.Checked == false)
					Detail = value;
			}
		}

		public string MaterialName
		{
			get
			{
				string name = labelMaterial.Text;
				GC.KeepAlive(this);
				return name;
			}
			set
			{
				// Skips the assignment when the text already matches.
				if (value.Equals(labelMaterial.Text))
				{
					GC.KeepAlive(this);
					return;
				}

				labelMaterial.Text = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsCheckedDetail
		{
			get
			{
				bool isChecked = checkBoxMark.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				checkBoxMark.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsCheckedEmptyFlag
		{
			get
			{
				bool isChecked = radioButtonEmptyFlag.Checked;
				GC.KeepAlive(this);
				return isChecked;
			}
			set
			{
				radioButtonEmptyFlag.Checked = value;
				// Keeps the two radio buttons opposite to each other.
				radioButtonLinesFlag.Checked = !value;
				GC.KeepAlive(this);
			}
		}

		public string PowerLines
		{
			get
			{
				string lines = powerLinesTextBox.Value;
				GC.KeepAlive(this);
				return lines;
			}
			set
			{
				powerLinesTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		public string EarthLines
		{
			get
			{
				string lines = earthLinesTextBox.Value;
				GC.KeepAlive(this);
				return lines;
			}
			set
			{
				earthLinesTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		public string SubScript
		{
			get
			{
				string subScript = subscriptTextBox.Value;
				GC.KeepAlive(this);
				return subScript;
			}
			set
			{
				subscriptTextBox.Value = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Reports the state set by the last LockPanel call; false until LockPanel(true) is called.
		/// </summary>
		public bool Locked
		{
			get{return locked;}
		}
		#endregion
		#region Public Events

		public event EventHandler ArticleMarkDetailChanged;
		/// <summary>
		/// Copies the delegate to a local before the null check, so an unsubscribe between the
		/// check and the call cannot leave a null delegate to be invoked.
		/// </summary>
		protected void raise_ArticleMarkDetailChanged(object value0, EventArgs value1) { EventHandler d = ArticleMarkDetailChanged; if (d != null) d(value0, value1); }
		

		public event EventHandler DropDownAddSettingClickedEvent;
		protected void raise_DropDownAddSettingClickedEvent(object value0, EventArgs value1) { EventHandler d = DropDownAddSettingClickedEvent; if (d != null) d(value0, value1); }
		public event EventHandler DropDownCopyAndAddSettingClickedEvent;
		protected void raise_DropDownCopyAndAddSettingClickedEvent(object value0, EventArgs value1) { EventHandler d = DropDownCopyAndAddSettingClickedEvent; if (d != null) d(value0, value1); }
		#endregion
		#region Public Methods
		public virtual void AcquireParameters()
		{
			string aid;
			// The prefix is chosen by the same rule as in UpdateParameters, so saved values are
			// read back under the same keys.
			if (markPanel == null)
			{
				string guid = "Cmd.Electric.ElectricWireSymbolCreate";
				if (command.ID == guid)
					aid = "Cmd.Electric.ElectricWireSymbolCreate.";
				else
					aid = "Cmd.Facility.WiringArticleMarkDetailPanel.";
			}
			else
				aid = "Cmd.Facility.ArticleMarkDetailPanel.";

			// Only the enable flag is always read, with a default of false; the other values are
			// read only when it is true, each falling back to the DefaultDetail value.
			IsCheckedDetail = command.Settings.GetBoolean(aid + "DetailEnable", false);
			if (IsCheckedDetail)
			{
				IsCheckedEmptyFlag = command.Settings.GetBoolean(aid + "IsEmptyPlumbing", DefaultDetail.EmptyPlumbing);
				string powerLines = command.Settings.GetString(aid + "PowerLines", StringConvert.ToString(DefaultDetail.PowerLines));
				// A stored empty string is shown as "0", matching the Detail setter.
				if (string.IsNullOrEmpty(powerLines))
					PowerLines = "0";
				else
					PowerLines = powerLines;

				string earthLines = command.Settings.GetString(aid + "EarthLines", StringConvert.ToString(DefaultDetail.EarthLines));
				if (string.IsNullOrEmpty(earthLines))
					EarthLines = "0";
				else
					EarthLines = earthLines;

				SubScript = command.Settings.GetString(aid + "Subscript", DefaultDetail.Subscript);
			}
			// Refreshes enable states after loading, because setting IsCheckedDetail directly does
			// not run the check box's Click handler.
			UpdateDetailPanelEnable();

			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}

		public virtual void UpdateParameters()
		{
			string aid;
			ArticleMarkCreatePanel panel = markPanel;
			if (panel != null)
			{
				aid = "Cmd.Facility.ArticleMarkDetailPanel.";
				// With an attached create panel whose mark ID is uint.MaxValue, nothing is saved.
				if (panel.ArticleMarkID == uint.MaxValue)
				{
					GC.KeepAlive(this);
					return;
				}
			}
			else
			{
				string guid = "Cmd.Electric.ElectricWireSymbolCreate";
				if (command.ID == guid)
					aid = "Cmd.Electric.ElectricWireSymbolCreate.";
				else
					aid = "Cmd.Facility.WiringArticleMarkDetailPanel.";
			}

			command.Settings.set_Boolean(aid + "DetailEnable", IsCheckedDetail);
			command.Settings.set_Boolean(aid + "IsEmptyPlumbing", IsCheckedEmptyFlag);

			// The line text is parsed and formatted again, so the stored value is in
			// StringConvert's form, not the raw text from the combo box.
			short[] powerLineNumbers = StringConvert.ToInt16Array(PowerLines);
			command.Settings.set_String(aid + "PowerLines", StringConvert.ToString(powerLineNumbers));

			short[] earthLineNumbers = StringConvert.ToInt16Array(EarthLines);
			command.Settings.set_String(aid + "EarthLines", StringConvert.ToString(earthLineNumbers));

			command.Settings.set_String(aid + "Subscript", SubScript);

			GC.KeepAlive(this);
        }

		/// <summary>
		/// 別コマンドから呼び出されたArticleMarkDetailPanelの初期化を行う
		/// RibbonギャラリーにあるArticleMarkDetailPanelをコンテキストリボンにも表示するために使用
		/// </summary>
        /// <param name="control"></param>
		public void InitContextPanel(ArticleMarkDetailPanel control)
		{
			//マスターコントローラー
			Enabled = control.Enabled;
			// IsCheckedDetail is copied before DefaultDetail; if it is cleared, the DefaultDetail
			// setter replaces the copied Detail with the default.
			IsCheckedDetail = control.IsCheckedDetail;
			// Values are copied while contextRibbon is still null, so the ValueChanged handlers
			// this triggers do not write back into the source panel.
			Detail = control.Detail;
			DefaultDetail = control.DefaultDetail;

			//コントロールへのリンク設定
			contextRibbon = control;

			//スレーブパネルの設定
			UpdateDetailPanelEnable();

			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// ArticleMarkDetailPanelのコントロール状態をupdateする
		/// </summary>
		public void UpdateDetailPanelEnable()
		{
			// Enable rule: everything follows the check box, and the line combos also need the
			// empty flag cleared. Example: checked with empty flag set enables the radio buttons
			// and subscript but disables both line combos.
			radioButtonLinesFlag.Enabled = IsCheckedDetail;
			radioButtonEmptyFlag.Enabled = IsCheckedDetail;
			powerLinesTextBox.Enabled = IsCheckedDetail && !IsCheckedEmptyFlag;
			earthLinesTextBox.Enabled = IsCheckedDetail && !IsCheckedEmptyFlag;
			subscriptTextBox.Enabled = IsCheckedDetail;
			label1.Enabled = IsCheckedDetail;
			labelMaterial.Enabled = IsCheckedDetail;
			addSettingButton.Enabled = IsCheckedDetail;

			//コンテキストリボンへの値反映
			if (contextRibbon != null)
			{
				// Applies this panel's state to the linked panel rather than the linked panel's
				// own state, so both end up showing the same enabled controls.
				contextRibbon.radioButtonLinesFlag.Enabled = IsCheckedDetail;
				contextRibbon.radioButtonEmptyFlag.Enabled = IsCheckedDetail;
				contextRibbon.powerLinesTextBox.Enabled = IsCheckedDetail && !IsCheckedEmptyFlag;
				contextRibbon.earthLinesTextBox.Enabled = IsCheckedDetail && !IsCheckedEmptyFlag;
				contextRibbon.subscriptTextBox.Enabled = IsCheckedDetail;
				contextRibbon.label1.Enabled = IsCheckedDetail;
				contextRibbon.labelMaterial.Enabled = IsCheckedDetail;
				contextRibbon.addSettingButton.Enabled = IsCheckedDetail;
			}
			GC.KeepAlive(this);
		}
        
		/// <summary>
		/// 詳細情報パネルをロックする
		/// </summary>
		/// <param name="lock"></param>
		public void LockPanel(bool @lock)
		{
			// Repeated calls with the current state return at once.
			if (locked == @lock)
				return;

            // Locking also disables the check box and help icon, which UpdateDetailPanelEnable
            // leaves alone. Unlocking brings back the same enable rule that
            // UpdateDetailPanelEnable uses.
            checkBoxMark.Enabled = !@lock;
            helpIconType.Enabled = !@lock;

			radioButtonLinesFlag.Enabled =		!@lock && IsCheckedDetail;
			radioButtonEmptyFlag.Enabled =		!@lock && IsCheckedDetail;
			powerLinesTextBox.Enabled =			!@lock && IsCheckedDetail && !IsCheckedEmptyFlag;
			earthLinesTextBox.Enabled =			!@lock && IsCheckedDetail && !IsCheckedEmptyFlag;
			subscriptTextBox.Enabled =			!@lock && IsCheckedDetail;
			label1.Enabled =					!@lock && IsCheckedDetail;
			labelMaterial.Enabled =				!@lock && IsCheckedDetail;
			addSettingButton.Enabled =			!@lock && IsCheckedDetail;

			//コンテキストリボンへの値反映
			ArticleMarkDetailPanel context = contextRibbon;
			if (context != null)
			{
				// The linked panel gets the same lock, computed from this panel's check and flag
				// state.
				context.checkBoxMark.Enabled =						!@lock;
				context.helpIconType.Enabled =						!@lock;

				context.radioButtonLinesFlag.Enabled =				!@lock && IsCheckedDetail;
				context.radioButtonEmptyFlag.Enabled =				!@lock && IsCheckedDetail;
				context.powerLinesTextBox.Enabled =					!@lock && IsCheckedDetail && !IsCheckedEmptyFlag;
				context.earthLinesTextBox.Enabled =					!@lock && IsCheckedDetail && !IsCheckedEmptyFlag;
				context.subscriptTextBox.Enabled =					!@lock && IsCheckedDetail;
				context.labelMaterial.Enabled =						!@lock && IsCheckedDetail;
				context.addSettingButton.Enabled =					!@lock && IsCheckedDetail;
				context.label1.Enabled =							!@lock && IsCheckedDetail;
			}

			// Recorded last, so the early return above compares against the state that was
			// actually applied.
			locked = @lock;
		}
        #endregion
        #region Private Methods
        private void CheckBoxMark_Click(object sender, EventArgs e)
		{
			// Enable states are refreshed first; clearing the box then puts the default values
			// back into the controls.
			UpdateDetailPanelEnable();
			if (checkBoxMark.Checked == false)
				Detail = defaultDetail;

			if (contextRibbon != null)
			{
				// The linked panel is reset to its own defaultDetail, not to this panel's.
				contextRibbon.checkBoxMark.Checked = checkBoxMark.Checked;
				if (contextRibbon.checkBoxMark.Checked == false)
					contextRibbon.Detail = contextRibbon.defaultDetail;

				// The event is raised from this panel's ArticleMarkDetailChanged with the linked
				// panel as sender, then again with this panel as sender.
				raise_ArticleMarkDetailChanged(contextRibbon, EventArgs.Empty);
			}
			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}

        /// <summary>
        /// Wired only to the empty-flag button, but the two radio buttons share a container and
        /// switch together, so this runs whenever the choice changes in either direction.
        /// </summary>
        private void RadioButtonEmptyFlag_CheckedChanged(object sender, EventArgs e)
		{
			// Enable states and mirroring change only while the detail box is checked; the change
			// event is raised either way.
			if (checkBoxMark.Checked)
			{
				if (radioButtonEmptyFlag.Checked)
				{
					powerLinesTextBox.Enabled = false;
					earthLinesTextBox.Enabled = false;
				}
				else
				{
					powerLinesTextBox.Enabled = true;
					earthLinesTextBox.Enabled = true;
				}

				//コンテキストリボンへの値反映
				if (contextRibbon != null)
				{
					contextRibbon.radioButtonEmptyFlag.Checked = radioButtonEmptyFlag.Checked;
					contextRibbon.radioButtonLinesFlag.Checked = radioButtonLinesFlag.Checked;
					contextRibbon.powerLinesTextBox.Enabled = powerLinesTextBox.Enabled;
					contextRibbon.earthLinesTextBox.Enabled = earthLinesTextBox.Enabled;
				}
			}
			if (contextRibbon != null)
				raise_ArticleMarkDetailChanged(contextRibbon, System.EventArgs.Empty);
			raise_ArticleMarkDetailChanged(this, System.EventArgs.Empty);
		}

        private void EarthLinesTextBox_ValueChanged(object sender, EventArgs e)
		{
			//コンテキストリボンへの値反映
			if (contextRibbon != null)
			{
				// Copies the text through the linked panel's property, which sets its combo box
				// value.
				contextRibbon.EarthLines = EarthLines;
				raise_ArticleMarkDetailChanged(contextRibbon, EventArgs.Empty);
			}
			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}

        private void PowerLinesTextBox_ValueChanged(object sender, EventArgs e)
		{
			//コンテキストリボンへの値反映
			if (contextRibbon != null)
			{
				contextRibbon.PowerLines = PowerLines;
				raise_ArticleMarkDetailChanged(contextRibbon, EventArgs.Empty);
			}
			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}

        private void SubscriptTextBox_ValueChanged(object sender, EventArgs e)
		{
			//コンテキストリボンへの値反映
			if (contextRibbon != null)
			{
				contextRibbon.SubScript = SubScript;
				raise_ArticleMarkDetailChanged(contextRibbon, EventArgs.Empty);
			}
			raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
		}
		#endregion
		#region Private AddSetting Methods
        /// <summary>
        /// Creates a new drop-down on each click and forwards its two click events through this
        /// panel's own events.
        /// </summary>
        private void AddSettingButton_ButtonClick(object sender, System.EventArgs e)
		{
			// DropDownPanelの生成
			ArticleMarkAddSettingDropDown panel = new ArticleMarkAddSettingDropDown();
			panel.AddSettingClick += new EventHandler(DropDownAddSettingClicked);
			panel.CopyAndAddSettingClick += new EventHandler(DropDownCopyAndAddSettingClicked);

			// 表示位置・サイズの指定
			System.Drawing.Rectangle DropDownBounds =
					ValleLia.Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(addSettingButton.Bounds), panel.Size);
				panel.Bounds = DropDownBounds;
			
			// DropDownPanelの表示
			panel.Show(this);
			
		}

        private void DropDownAddSettingClicked(object sender, System.EventArgs e)
        {
			// Passes the drop-down as sender and the arguments unchanged.
			this.raise_DropDownAddSettingClickedEvent(sender, e);
        }
        private void DropDownCopyAndAddSettingClicked(object sender, System.EventArgs e)
        {
			this.raise_DropDownCopyAndAddSettingClickedEvent(sender, e);
        }
		#endregion
		#region Context Ribbon Panel Events and Methods
        /// <summary>
        /// Attaching a create panel changes the settings key prefix and enables the
        /// skip-on-uint.MaxValue rule in UpdateParameters.
        /// </summary>
        public void SetArticleMarkPanel(ArticleMarkCreatePanel panel)
        {
            markPanel = panel;
        }

        public void EnableArticleMarkDetailPanel(object sender, EventArgs e)
        {
            // Senders that are not WiringCreateArticleMarkPanel are ignored.
            WiringCreateArticleMarkPanel panel = sender as WiringCreateArticleMarkPanel;
            // Enabled only when the mark is checked, the mark ID is non-zero and the setting holds
            // at least one info.
            if (panel != null)
				Enabled = panel.MarkChecked && panel.ArticleMarkID != 0 && panel.ArticleMarkSetting.Infos.Count > 0;
            GC.KeepAlive(this);
        }

        public void UpdateDefaultArticleMarkDetail(object sender, EventArgs e)
        {
            WiringCreateArticleMarkPanel panel = sender as WiringCreateArticleMarkPanel;
            if (panel != null)
            {
				// Acts only for a known mark ID that is in the setting's infos; the check box is
				// cleared first so the DefaultDetail setter also shows the new default.
				if (panel.ArticleMarkID != uint.MaxValue && panel.ArticleMarkSetting.Infos.Contains(panel.ArticleMarkID))
				{
					IsCheckedDetail = false;
					DefaultDetail =	panel.ArticleMarkSetting.Infos[panel.ArticleMarkID].Detail;
					UpdateDetailPanelEnable();
					raise_ArticleMarkDetailChanged(this, EventArgs.Empty);
				}

				// Unlike EnableArticleMarkDetailPanel, this does not require the infos to be
				// non-empty.
				Enabled = panel.MarkChecked && panel.ArticleMarkID != 0;
			}
            GC.KeepAlive(this);
        }

        public void SetArticleDetailPanelMaterialName(object sender, EventArgs e)
        {
            WiringCreateArticleMarkPanel panel = sender as WiringCreateArticleMarkPanel;
            if (panel != null)
            {
                // Shows the mark's name only for a non-zero, checked mark with an info entry;
                // otherwise the label is cleared.
                if (panel.ArticleMarkID != 0 && panel.MarkChecked && panel.ArticleMarkSetting.Infos[panel.ArticleMarkID] != null)
				    MaterialName = panel.ArticleMarkSetting.Infos[panel.ArticleMarkID].Name; //名称が更新されたため、表示名も更新
                else
                    MaterialName = "";
            }
        }
        #endregion
	}
}
