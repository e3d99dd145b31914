/*
 * Backs a Windows Forms panel where the user picks an end-of-line mark style, two connection-port
 * definitions, two related marks and whether related marks are placed. The panel can stand alone
 * or act as a mirror of another panel of the same class, passed to InitContextPanel. When it
 * stands alone, every user change raises ChangePanel. When it mirrors, each change is copied into
 * the other panel's matching property, and the two button clicks are forwarded to that panel.
 * AcquireParameters loads the saved choices from the command's settings and the global Parameters
 * store, and UpdateParameters plus UpdateParameterOfArticleMarks write them back. The noEvent flag
 * lets the swap button exchange both pairs of values without the combo box handlers reacting.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Imaging;
using SpreadsheetGear;
using SpreadsheetGear.Drawing;

using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 行末記号作成パネル(Ver4以降)
	/// </summary>
	public class EndOfUseCreatePanel : UserControl, ICommandChildPanel
    {
        #region データメンバー

        private System.Windows.Forms.Label label2;
        private ValleLia.Forms.Controls.ConstructDivisionComboBox constructDivisionComboBox2;
        private ValleLia.Forms.Controls.ConstructDivisionComboBox constructDivisionComboBox1;
        private System.Windows.Forms.Label label1;
        private ValleLia.Forms.Controls.EndOfUseComboBox endOfUseComboBox;
        private ValleLia.Forms.Controls.FlatButton configureWiringMarkButton;
        private ValleLia.Forms.Controls.FlatButton changeConstructDivisionButton;
        private FullArticleMarkComboBox articleMarkComboBox1;
        private FullArticleMarkComboBox articleMarkComboBox2;
        private System.Windows.Forms.CheckBox articleMarkCheckBox;
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Supplies the shared pattern, connection-port and related-mark definitions and the
        /// per-command Settings store. It is set once in the constructor and read by every load and
        /// save.
        /// </summary>
        private Command command;

        /// <summary>
        /// コンボボックスの設定を共通して使用するコンテキストパネル
        /// </summary>
        private EndOfUseCreatePanel contextRibbon;

        /// <summary>
        /// True only while the swap button is exchanging values. It makes the connection-port and
        /// related-mark combo box handlers return at once.
        /// </summary>
        private bool noEvent;
        #endregion

        #region 構築、破棄

        /// <summary>
        /// <see cref="EndOfUseCreatePanel"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public EndOfUseCreatePanel(Command command)
        {
            // If building the controls fails, the partly built control is disposed and the
            // exception is rethrown, so no half-initialised panel escapes.
            try
            {
                InitializeComponent();

		        // Runs after InitializeComponent, so the default font is applied to controls that
		        // already exist.
		        DpiHelper.SetupDefaultFont(this);

                Text = "Drawing method";
		        this.command = command;
                contextRibbon = null;
                noEvent = false;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose( bool disposing )
        {
            // Designer components are released only on an explicit dispose. Base disposal runs in
            // both cases.
            if(disposing)
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		// <summary>
		// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		// コード エディタで変更しないでください。
		// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EndOfUseCreatePanel));
			this.label2 = new System.Windows.Forms.Label();
			this.constructDivisionComboBox2 = new ValleLia.Forms.Controls.ConstructDivisionComboBox();
			this.constructDivisionComboBox1 = new ValleLia.Forms.Controls.ConstructDivisionComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.endOfUseComboBox = new ValleLia.Forms.Controls.EndOfUseComboBox();
			this.configureWiringMarkButton = new ValleLia.Forms.Controls.FlatButton();
			this.changeConstructDivisionButton = new ValleLia.Forms.Controls.FlatButton();
			this.articleMarkComboBox1 = new ValleLia.Commands.Electric.FullArticleMarkComboBox();
			this.articleMarkComboBox2 = new ValleLia.Commands.Electric.FullArticleMarkComboBox();
			this.articleMarkCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// constructDivisionComboBox2
			// 
			resources.ApplyResources(this.constructDivisionComboBox2, "constructDivisionComboBox2");
			this.constructDivisionComboBox2.Name = "constructDivisionComboBox2";
			this.constructDivisionComboBox2.SelectedIndexChanged += new System.EventHandler(this.ConstructDivisionComboBox2_SelectedIndexChanged);
			// 
			// constructDivisionComboBox1
			// 
			resources.ApplyResources(this.constructDivisionComboBox1, "constructDivisionComboBox1");
			this.constructDivisionComboBox1.Name = "constructDivisionComboBox1";
			this.constructDivisionComboBox1.SelectedIndexChanged += new System.EventHandler(this.ConstructDivisionComboBox1_SelectedIndexChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// endOfUseComboBox
			// 
			resources.ApplyResources(this.endOfUseComboBox, "endOfUseComboBox");
			this.endOfUseComboBox.Name = "endOfUseComboBox";
			this.endOfUseComboBox.SelectedIndexChanged += new System.EventHandler(this.EndOfUseComboBox_SelectedIndexChanged);
			// 
			// configureWiringMarkButton
			// 
			resources.ApplyResources(this.configureWiringMarkButton, "configureWiringMarkButton");
			this.configureWiringMarkButton.FlatStyle = false;
			this.configureWiringMarkButton.Name = "configureWiringMarkButton";
			this.configureWiringMarkButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.configureWiringMarkButton.ButtonClick += new System.EventHandler(this.ConfigureWiringMarkButton_ButtonClick);
			// 
			// changeConstructDivisionButton
			// 
			this.changeConstructDivisionButton.ButtonImageKey = "WHChange";
			this.changeConstructDivisionButton.FlatStyle = false;
			resources.ApplyResources(this.changeConstructDivisionButton, "changeConstructDivisionButton");
			this.changeConstructDivisionButton.Name = "changeConstructDivisionButton";
			this.changeConstructDivisionButton.ShowImage = true;
			this.changeConstructDivisionButton.ShowText = false;
			this.changeConstructDivisionButton.ButtonClick += new System.EventHandler(this.ChangeConstructDivisionButton_ButtonClick);
			// 
			// articleMarkComboBox1
			// 
			resources.ApplyResources(this.articleMarkComboBox1, "articleMarkComboBox1");
			this.articleMarkComboBox1.Images = null;
			this.articleMarkComboBox1.Name = "articleMarkComboBox1";
			this.articleMarkComboBox1.SelectedChanged += new System.EventHandler(this.ArticleMarkComboBox1_SelectedIndexChanged);
			// 
			// articleMarkComboBox2
			// 
			resources.ApplyResources(this.articleMarkComboBox2, "articleMarkComboBox2");
			this.articleMarkComboBox2.Images = null;
			this.articleMarkComboBox2.Name = "articleMarkComboBox2";
			this.articleMarkComboBox2.SelectedChanged += new System.EventHandler(this.ArticleMarkComboBox2_SelectedIndexChanged);
			// 
			// articleMarkCheckBox
			// 
			resources.ApplyResources(this.articleMarkCheckBox, "articleMarkCheckBox");
			this.articleMarkCheckBox.Name = "articleMarkCheckBox";
			this.articleMarkCheckBox.UseVisualStyleBackColor = true;
			this.articleMarkCheckBox.CheckedChanged += new System.EventHandler(this.ArticleMarkCheckBox_CheckedChanged);
			// 
			// EndOfUseCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.articleMarkCheckBox);
			this.Controls.Add(this.articleMarkComboBox2);
			this.Controls.Add(this.articleMarkComboBox1);
			this.Controls.Add(this.changeConstructDivisionButton);
			this.Controls.Add(this.configureWiringMarkButton);
			this.Controls.Add(this.endOfUseComboBox);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.constructDivisionComboBox1);
			this.Controls.Add(this.constructDivisionComboBox2);
			this.Controls.Add(this.label2);
			this.Name = "EndOfUseCreatePanel";
			this.ResumeLayout(false);

		}

		#endregion

		#region プロパティ

		/// <summary>
		/// 接続口記号のConstructDivisionID1を取得、設定します。
		/// </summary>
		private UInt32 ConstructDivisionID1
		{
			// The two connection-port IDs are the raw combo box selections, in screen order. The
			// public ConstructDivisionID and RevConstructDivisionID below reorder them by
			// direction.
			get { return constructDivisionComboBox1.SelectedID; }
			set { constructDivisionComboBox1.SelectedID = value; }
		}

		/// <summary>
		/// 接続口記号のConstructDivisionID2を取得、設定します。
		/// </summary>
		private UInt32 ConstructDivisionID2
		{
			get { return constructDivisionComboBox2.SelectedID; }
			set { constructDivisionComboBox2.SelectedID = value; }
		}

		/// <summary>
		/// 行末記号PullDown対象のSelectedIndexを取得、設定します。
		/// </summary>
		private Int32 EndOfUse
		{
			get { return endOfUseComboBox.SelectedIndex; }
			set { endOfUseComboBox.SelectedIndex = value; }
		}

		/// <summary>
		/// 関連記号1のArticleMarkIDを取得、設定します。
		/// </summary>
		private uint ArticleMarkID1
		{
			get { return articleMarkComboBox1.SelectedID; }
			set { articleMarkComboBox1.SelectedID = value; }
		}

		/// <summary>
		/// 関連記号2のArticleMarkIDを取得、設定します。
		/// </summary>
		private uint ArticleMarkID2
		{
			get { return articleMarkComboBox2.SelectedID; }
			set { articleMarkComboBox2.SelectedID = value; }
		}

		/// <summary>
		/// 接続口記号、信号源記号に使用する011、021の接続口記号の共通定義IDを取得します。
		/// </summary>
		public uint ConstructDivisionID
		{
            get 
            {
                // Reversed selections swap the roles of the two boxes. For EndOfUse 2 this returns
                // the second box's ID, and for EndOfUse 0, 1 or 4 it returns the first box's ID.
                return this.IsSymbolReverse ? constructDivisionComboBox2.SelectedID : constructDivisionComboBox1.SelectedID;
            }
        }

        /// <summary>
        /// 接続口記号、信号源記号に使用する012、022の接続口記号の共通定義IDを取得します。
        /// </summary>
        public uint RevConstructDivisionID
        {
            get
            {
                // Always the opposite box from ConstructDivisionID, so the two properties together
                // still cover both selections.
                return this.IsSymbolReverse ? constructDivisionComboBox1.SelectedID : constructDivisionComboBox2.SelectedID;
            }
        }

		/// <summary>
		/// 関連記号配置チェックボックスのCheckを取得、設定します。
		/// </summary>
		public bool SetArticleMark
		{
			get { return articleMarkCheckBox.Checked; }
			set { articleMarkCheckBox.Checked = value; }
		}

		/// <summary>
		/// 関連記号のArticleMarkIDを取得します。
		/// </summary>
		public uint ArticleMarkID
		{
            get 
            {
                // Follows the same direction rule as ConstructDivisionID, so a related mark stays
                // paired with its connection port.
                return this.IsSymbolReverse ? articleMarkComboBox2.SelectedID : articleMarkComboBox1.SelectedID;
            }
        }

        /// <summary>
		/// 逆方向の関連記号のArticleMarkIDを取得します。
		/// </summary>
		public uint RevArticleMarkID
		{
            get 
            {
                return this.IsSymbolReverse ? articleMarkComboBox1.SelectedID : articleMarkComboBox2.SelectedID;
            }
        }

        /// <summary>
        /// 行末記号の種類のSingleEndOfUseTypesを取得します。
        /// </summary>
        public Machine.SingleEndOfUseTypes SingleEndOfUseType 
        {
            get 
            {
                //信号源記号
                if (this.EndOfUse == 0 ||
                    this.EndOfUse == 2)
                {
                    return Machine.SingleEndOfUseTypes.SignalSource;
                }

                //接続口記号
                return this.EndOfUse == 4 ? 
                            Machine.SingleEndOfUseTypes.ConnectPort2 : 
                            Machine.SingleEndOfUseTypes.ConnectPort1;
            }
        }

        /// <summary>
        /// 逆方向記号添付のBooleanを取得します。
        /// </summary>
        public bool IsSymbolReverse
        {
            get
            {
                // Index 4 is tested first because the later comparison alone would make it
                // reversed.
                if (this.EndOfUse == 4)
                {
                    return false;
                }

                // Index 0 or 1 gives false and 2 or 3 gives true. Together with
                // SingleEndOfUseType, each signal-source and ConnectPort1 choice therefore has a
                // forward and a reversed variant.
                return this.EndOfUse > 1;
            }
        }
        #endregion

        #region イベント

        /// <summary>
        /// パネルを変更するイベントです。
        /// </summary>
        public event EventHandler ChangePanel;

        /// <summary>
        /// 接続線設定ボタンのイベントです。
        /// </summary>
        public event EventHandler ConfigureWiringMarkClick;

        /// <summary>
        /// <see cref="ChangePanel"/> イベントを発生させます。
        /// </summary>
        /// <param name="sender">イベントの発信オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        protected void RaiseChangePanel(object sender, EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null call.
            EventHandler handler = this.ChangePanel;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// <see cref="ConfigureWiringMarkClick"/> イベントを発生させます。
        /// </summary>
        /// <param name="sender">イベントの発信オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        protected void RaiseConfigureWiringMarkClick(object sender, EventArgs e)
        {
            EventHandler handler = this.ConfigureWiringMarkClick;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DB上のデータを読み込みます。
        /// </summary>
        public virtual void AcquireParameters()
        {
			// The combo boxes get their definitions before any selection is set, because a
			// selection is given as an ID that must be found in those definitions.
			this.constructDivisionComboBox1.Patterns = this.command.Patterns;
			this.constructDivisionComboBox1.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.constructDivisionComboBox2.Patterns = this.command.Patterns;
			this.constructDivisionComboBox2.ConstructDivisionSetting = this.command.ConstructDivisionSetting;

			this.articleMarkComboBox1.ArticleMarkSetting = this.command.ArticleMarkSetting;
			this.articleMarkComboBox1.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.articleMarkComboBox1.Patterns = this.command.Patterns;

			this.articleMarkComboBox2.ArticleMarkSetting = this.command.ArticleMarkSetting;
			this.articleMarkComboBox2.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.articleMarkComboBox2.Patterns = this.command.Patterns;

            // EndOfUse and SetArticleMark are read from the global Parameters store, while the
            // connection-port IDs come from this command's own Settings.
            this.EndOfUse = Parameters.get_Int32("CmdPanel.Electric.EndOfUseCreatePanel.EndOfUse");
            this.ConstructDivisionID1 = this.command.Settings.get_UInt32("CmdPanel.Electric.EndOfUseCreatePanel.ConstructDivisionID1");
            this.ConstructDivisionID2 = this.command.Settings.get_UInt32("CmdPanel.Electric.EndOfUseCreatePanel.ConstructDivisionID2");

            this.SetArticleMark = Parameters.get_Boolean("CmdPanel.Electric.EndOfUseCreatePanel.SetArticleMark");
        	// The enabled state is set directly because CheckedChanged does not fire when the
        	// loaded value equals the current one.
        	SetEnabledOfArticleMarkComboBoxs(this.SetArticleMark);
			// The related marks are loaded last, because their keys are built from the
			// connection-port IDs set just above.
			AcquireParameterOfArticleMark1();
			AcquireParameterOfArticleMark2();
        }

		/// <summary>
		/// DB上のデータを書き込みます。
		/// </summary>
		public virtual void UpdateParameters()
        {
        	// Related-mark IDs are not saved here. UpdateParameterOfArticleMarks stores them
        	// separately under keys tied to each connection-port ID.
        	Parameters.set_Int32("CmdPanel.Electric.EndOfUseCreatePanel.EndOfUse", this.EndOfUse);
			this.command.Settings.set_UInt32("CmdPanel.Electric.EndOfUseCreatePanel.ConstructDivisionID1", this.ConstructDivisionID1);
			this.command.Settings.set_UInt32("CmdPanel.Electric.EndOfUseCreatePanel.ConstructDivisionID2", this.ConstructDivisionID2);
			Parameters.set_Boolean("CmdPanel.Electric.EndOfUseCreatePanel.SetArticleMark", this.SetArticleMark);
        }

        /// <summary>
        /// 関連記号種別デフォルトの記号のArticleMarkIDを返します。
        /// </summary>
        /// <returns>関連記号種別デフォルトの記号のArticleMarkID</returns>
        public UInt32 GetDefaultArticleMarkID()
        {
            // Returns the ID of the first entry in the first group that has any entries. Empty
            // groups are skipped, and 0 is returned when no group has entries.
            foreach (ArticleMarkGroup group in this.command.ArticleMarkSetting.GetGroupList())
            {
                foreach (ArticleMarkInfo info in this.command.ArticleMarkSetting.GetInfoList(group.ID))
                {
                    return info.ID;
                }
            }

            return 0;
        }

		/// <summary>
		/// Restores related mark 1 for the current first connection-port ID. For ID 12 the key ends
		/// in ".ArticleMarkID1.12", so each connection port remembers its own related mark.
		/// </summary>
		public void AcquireParameterOfArticleMark1()
		{
			int param;
			param = (int)this.command.Settings.get_UInt32("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID1." + this.ConstructDivisionID1.ToString());
			
			// A missing key, or a stored ID that no longer exists in the related-mark definitions,
			// falls back to the default mark. A stored 0 is kept as it is.
			if (this.command.Settings.ContainsKey("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID1." + this.ConstructDivisionID1.ToString()))
			{
				if (this.command.ArticleMarkSetting.Infos.Contains((uint)param) || param == 0)
				{
					this.ArticleMarkID1 = (uint)param;
				}
				else
				{
					this.ArticleMarkID1 = this.GetDefaultArticleMarkID();
				}
			}
			else
			{
				this.ArticleMarkID1 = this.GetDefaultArticleMarkID();
			}
		}

		/// <summary>
		/// Does the same as AcquireParameterOfArticleMark1 for the second connection port and
		/// related mark 2, but reads the stored value as Int32.
		/// </summary>
		public void AcquireParameterOfArticleMark2()
		{
			int param;
			param = this.command.Settings.get_Int32("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID2." + this.ConstructDivisionID2.ToString());
			
			if (this.command.Settings.ContainsKey("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID2." + this.ConstructDivisionID2.ToString()))
			{
				if (this.command.ArticleMarkSetting.Infos.Contains((uint)param) || param == 0)
				{
					this.ArticleMarkID2 = (uint)param;
				}
				else
				{
					this.ArticleMarkID2 = this.GetDefaultArticleMarkID();
				}
			}
			else
			{
				this.ArticleMarkID2 = this.GetDefaultArticleMarkID();
			}
		}

        /// <summary>
        /// Saves each related mark under the key of the connection-port ID selected now. Marks
        /// saved earlier for other connection ports stay untouched.
        /// </summary>
        public void UpdateParameterOfArticleMarks()
        {
            this.command.Settings.set_Int32("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID1." + this.ConstructDivisionID1.ToString(), (int)(this.ArticleMarkID1));
            this.command.Settings.set_Int32("CmdPanel.Electric.EndOfUseCreatePanel.ArticleMarkID2." + this.ConstructDivisionID2.ToString(), (int)(this.ArticleMarkID2));
        }
		
		/// <summary>
		/// Makes this panel a mirror of the given panel. It copies that panel's definitions and
		/// current selections, then remembers it as the target for later changes.
		/// </summary>
		public void InitContextPanel(EndOfUseCreatePanel control)
		{
			this.constructDivisionComboBox1.Patterns = this.command.Patterns;
			this.constructDivisionComboBox1.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.constructDivisionComboBox2.Patterns = this.command.Patterns;
			this.constructDivisionComboBox2.ConstructDivisionSetting = this.command.ConstructDivisionSetting;

			this.articleMarkComboBox1.ArticleMarkSetting = this.command.ArticleMarkSetting;
			this.articleMarkComboBox1.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.articleMarkComboBox1.Patterns = this.command.Patterns;

			this.articleMarkComboBox2.ArticleMarkSetting = this.command.ArticleMarkSetting;
			this.articleMarkComboBox2.ConstructDivisionSetting = this.command.ConstructDivisionSetting;
			this.articleMarkComboBox2.Patterns = this.command.Patterns;

			// The related marks are copied after the connection-port IDs. If changing a connection
			// port reloads its related mark from settings, the copied values still have the last
			// word.
			this.EndOfUse = control.EndOfUse;
			this.ConstructDivisionID1 = control.ConstructDivisionID1;
			this.ConstructDivisionID2 = control.ConstructDivisionID2;
			this.SetArticleMark = control.SetArticleMark;
			this.ArticleMarkID1 = control.ArticleMarkID1;
			this.ArticleMarkID2 = control.ArticleMarkID2;

			// Called directly for the same reason as in AcquireParameters: the checkbox may not
			// raise CheckedChanged if its value is unchanged.
			SetEnabledOfArticleMarkComboBoxs(control.SetArticleMark);

			// Assigned last, so any handlers run by the copying above raise ChangePanel instead of
			// writing values back into the panel being copied.
			contextRibbon = control;
		}

		/// <summary>
		/// 関連記号のコンボボックスのEnabledを設定します。
		/// </summary>
		/// <param name="enabled">関連記号配置チェックボックスのChecked</param>
		private void SetEnabledOfArticleMarkComboBoxs(bool enabled)
		{
			this.articleMarkComboBox1.Enabled = enabled;
			this.articleMarkComboBox2.Enabled = enabled;
		}

		#endregion

		#region イベント処理
		/// <summary>
        /// 「接続線設定」ボタンクリックイベント
        /// </summary>
        /// <param name="sender">イベントの発信オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        private void ConfigureWiringMarkButton_ButtonClick(object sender, EventArgs e)
        {
			// A mirror panel forwards the click to the other panel, passing the original sender
			// and event data, and raises nothing itself.
			if(this.contextRibbon != null)
			{
				this.contextRibbon.RaiseConfigureWiringMarkClick(sender, e);
			}
			else
			{
				this.RaiseConfigureWiringMarkClick(this, null);
			}
        }

        /// <summary>
        /// 上下入替ボタンクリックイベント
        /// </summary>
        /// <param name="sender">イベントの発信オブジェクト</param>
        /// <param name="e">イベントの引数</param>
		private void ChangeConstructDivisionButton_ButtonClick(object sender, EventArgs e)
        {
            // Without this flag, setting the first connection-port box would run its handler. That
            // handler reloads related mark 1 from settings and forwards the change, undoing the
            // pairing being swapped.
            this.noEvent = true;

            //接続口記号定義IDを入替
            uint swap = this.ConstructDivisionID1;
            this.ConstructDivisionID1 = this.ConstructDivisionID2;
            this.ConstructDivisionID2 = swap;
            
            // noEvent stays set while the article marks are swapped, so those combo boxes'
            // handlers do not forward their changes either.

            //関連記号マークIDを入替
            swap = this.ArticleMarkID1;
            // The related marks swap along with their connection ports, so each mark stays beside
            // the port it belonged to.
            this.ArticleMarkID1 = this.ArticleMarkID2;
            this.ArticleMarkID2 = swap;

            this.noEvent = false;

			if(this.contextRibbon != null)
			{
				// The other panel runs its own swap. Its values are exchanged the same way, and it
				// then raises its events or forwards further.
				this.contextRibbon.ChangeConstructDivisionButton_ButtonClick(sender, e);
			}
			else
			{
				this.RaiseChangePanel(this, null);
			}
        }
        
        /// <summary>
        /// 「T:接続口記号」コンボボックス変更時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
		private void ConstructDivisionComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //「変更」ボタンクリックルーチンによるイベントは処理しない
            if (this.noEvent)
            {
				// Ignoring the change also skips the related-mark reload below, so the swapped
				// related mark is not replaced.
				return;
            }
            
            if (this.contextRibbon != null)
            {
                // Setting the other panel's property may run that panel's own handler, which then
                // raises ChangePanel or forwards the change further.
                this.contextRibbon.ConstructDivisionID1 = this.ConstructDivisionID1;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }

			// The related mark is reloaded in both the mirror and standalone cases, because the
			// stored related mark depends on the newly chosen connection port.
			AcquireParameterOfArticleMark1();
        }
        
        /// <summary>
        /// 「B:接続口記号」コンボボックス変更時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
		private void ConstructDivisionComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            //「変更」ボタンクリックルーチンによるイベントは処理しない
            if (this.noEvent)
            {
				return;
            }
            
            if (this.contextRibbon != null)
            {
                this.contextRibbon.ConstructDivisionID2 = this.ConstructDivisionID2;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }

			// Loads related mark 2 for the new second connection-port ID, falling back to the
			// default when nothing valid is stored.
			AcquireParameterOfArticleMark2();
        }

        /// <summary>
        /// 行末記号変更時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
		private void EndOfUseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Unlike the other combo box handlers, this one does not check noEvent, because the
            // swap button never changes the end-of-line choice.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.EndOfUse = this.EndOfUse;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }
        }

		/// <summary>
		/// 関連記号配置チェックボックスのチェック変更時のイベント
		/// </summary>
		/// <param name="sender">イベント発生オブジェクト</param>
		/// <param name="e">イベント引数</param>
		private void ArticleMarkCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.contextRibbon != null)
            {
                this.contextRibbon.SetArticleMark = this.SetArticleMark;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }
        	
        	// The related-mark boxes can be used only while placement is checked. This runs
        	// whether or not a mirror target exists.
        	SetEnabledOfArticleMarkComboBoxs(this.SetArticleMark);
        }

        /// <summary>
        /// 「D:関連記号」コンボボックス変更時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ArticleMarkComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            //「変更」ボタンクリックルーチンによるイベントは処理しない
            if (this.noEvent)
            {
                // Skipping the change during a swap keeps the other panel from receiving a
                // half-swapped pair. The other panel is updated when its own swap handler runs.
                return;
            }

            if (this.contextRibbon != null)
            {
                this.contextRibbon.ArticleMarkID1 = this.ArticleMarkID1;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }
        }

        /// <summary>
        /// 「F:関連記号」コンボボックス変更時のイベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ArticleMarkComboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            //「変更」ボタンクリックルーチンによるイベントは処理しない
            if (this.noEvent)
            {
                return;
            }

            // Copies related mark 2 into the other panel, or raises ChangePanel when this panel
            // stands alone.
            if (this.contextRibbon != null)
            {
                this.contextRibbon.ArticleMarkID2 = this.ArticleMarkID2;
            }
            else
            {
                this.RaiseChangePanel(this, null);
            }
        }
		#endregion
	}
}
