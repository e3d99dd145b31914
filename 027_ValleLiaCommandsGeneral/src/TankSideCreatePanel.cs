/*
 * Edits and stores the settings of a tank-side figure through drop-down and numeric ValueBox
 * controls. Each public property reads or writes its control directly, so the controls themselves
 * hold the state. AcquireParameters fills the controls from the shared Parameters store using
 * fixed keys and defaults, and UpdateParameters writes the same keys back, so the two methods must
 * keep matching key strings. CheckParameters validates the current values. Drop-down changes are
 * reported through RadioChanged and focus leaving a numeric box through ParamChanged, while the
 * edge-type choice decides whether the radius box is enabled.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;

namespace ValleLia.Commands.General
{
	/// <summary>
	/// TankSideCreatePanel の概要の説明です。
	/// </summary>
	public class TankSideCreatePanel :System.Windows.Forms.UserControl ,ICommandChildPanel,ICommandFigurePanel,IMoveFocusByEnterKey
	{
		/// <summary>
		/// Raised with this panel as sender whenever any of the six drop-down boxes changes its
		/// selection.
		/// </summary>
		public virtual event EventHandler RadioChanged;
		/// <summary>
		/// Raised when focus leaves one of the numeric boxes, with that box rather than the panel
		/// as sender, so a listener can tell which value was edited.
		/// </summary>
		public virtual event EventHandler ParamChanged;

		#region "無名変数"
		/// <summary>
		/// Holds the text a numeric box had when it gained focus; each Enter handler overwrites it
		/// with the text of the box just entered.
		/// </summary>
		private string textBak;
		/// <summary>
		/// Backing value for ArrBasePosition, which has no control of its own and lives only here
		/// and in the parameter store.
		/// </summary>
		private int arrBasePosition;
		#endregion

		#region "プロパティ値"
		public virtual int ProcessType 
		{
			// The getter returns 0 and the setter discards its value, so this property keeps no
			// state.
			get {  return 0; }
			set { } 
		}
		public virtual int ArrBasePosition 
		{
			get { return arrBasePosition;}
			set { arrBasePosition = value;}
		}
		/// <summary>
		/// Drop-down properties expose the raw SelectedIndex, so the integer is the position of the
		/// item in the list loaded from resources; the side and top groove boxes each have three
		/// items, indexes 0 to 2.
		/// </summary>
		public int SideGrooveType
		{
			get
			{
				var value = this.sideGrooveTypeValueBox.SelectedIndex;
				return value;
			}
			set
			{
				this.sideGrooveTypeValueBox.SelectedIndex = value;
			}
		}
		public int TopGrooveType
		{
			get
			{
				var value = this.topGrooveTypeValueBox.SelectedIndex;
				return value;
			}
			set
			{
				this.topGrooveTypeValueBox.SelectedIndex = value;
			}
		}
		public int EdgeType
		{
			get
			{
				var value = this.edgeTypeValueBox.SelectedIndex;
				return value;
			}
			set
			{
				this.edgeTypeValueBox.SelectedIndex = value;
			}
		}

		public double Radius
		{
			get
			{
				var value = this.textBoxWithHeadlineRadius.ValueDouble;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineRadius.ValueDouble = value;
			}
		}
		/// <summary>
		/// True only when index 1 is selected; index 0, or any other index, reads as false. The
		/// setter only ever selects index 0 or 1.
		/// </summary>
		public bool BaseFlag
		{
			get
			{
				if (this.baseValueBox.SelectedIndex == 1)
					return true;
				else
					return false;
			}
			set
			{
				if(value)
					this.baseValueBox.SelectedIndex = 1;
				else
					this.baseValueBox.SelectedIndex = 0;

			}
		}
		public bool TopFlag
		{
			get
			{
				if (this.topValueBox.SelectedIndex == 1)
					return true;
				else
					return false;
			}
			set
			{
				if (value)
					this.topValueBox.SelectedIndex = 1;
				else
					this.topValueBox.SelectedIndex = 0;

			}
		}
		/// <summary>
		/// Numeric properties pass through the box's ValueDouble or ValueInteger, matching the
		/// ValueType set on each box in InitializeComponent: Double for height, widths, radius and
		/// offset, Integer for the two slope boxes.
		/// </summary>
		public double Height
		{
			get
			{
				var value = this.textBoxWithHeadlineHeight.ValueDouble;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineHeight.ValueDouble = value;
			}
		}
		public double RightWidth
		{
			get
			{
				var value = this.textBoxWithHeadlineRightWidth.ValueDouble;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineRightWidth.ValueDouble = value;
			}
		}
		public double LeftWidth
		{
			get
			{
				var value = this.textBoxWithHeadlineLeftWidth.ValueDouble;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineLeftWidth.ValueDouble = value;
			}
		}
		
		public double GrooveOffset
		{
			get
			{
				var value = this.textBoxWithHeadlineOffset.ValueDouble;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineOffset.ValueDouble = value;
			}
		}
		/// <summary>
		/// SlopeDen and SlopeNum are integer boxes; AcquireParameters gives them defaults of 2000
		/// and 30.
		/// </summary>
		public int SlopeDen
		{
			get
			{
				var value = this.textBoxWithHeadlineSlopeDen.ValueInteger;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineSlopeDen.ValueInteger = value;
			}				
		}
		public int SlopeNum
		{
			get
			{
				var value = this.textBoxWithHeadlineSlopeNum.ValueInteger;
				return value;
			}
			set
			{
				this.textBoxWithHeadlineSlopeNum.ValueInteger = value;
			}
		}
		public int SlopeType
		{
			get
			{
				var value = this.slopeTypeValueBox.SelectedIndex;
				return value;
			}
			set
			{
				this.slopeTypeValueBox.SelectedIndex = value;
			}
		}
		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox topGrooveTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox sideGrooveTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox topValueBox;
		private ValleLia.Forms.Controls.ValueBox baseValueBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private Forms.Controls.ValueBox textBoxWithHeadlineRightWidth;
		private Forms.Controls.ValueBox textBoxWithHeadlineLeftWidth;
		private Forms.Controls.ValueBox textBoxWithHeadlineHeight;
		private Forms.Controls.ValueBox textBoxWithHeadlineSlopeNum;
		private Forms.Controls.ValueBox textBoxWithHeadlineSlopeDen;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineRadius;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineOffset;
		private ValleLia.Forms.Controls.ValueBox slopeTypeValueBox;
		private ValleLia.Forms.Controls.ValueBox edgeTypeValueBox;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent sets the edge box to index 0 before hooking its change handler, so
		/// the handler has not run and the radius mask is applied here once. Edge indexes 0, 1 and
		/// 3 disable the radius box and only 2 or 4 of the five items enable it, so a fresh panel
		/// starts with radius disabled.
		/// </summary>
		public TankSideCreatePanel()
		{
			// この呼び出しはデザイナで必要です。
			InitializeComponent();

			//半径だけは、ある特定の値のとき、マスク条件が発生する。
			textBoxWithHeadlineRadius.Enabled =
								(edgeTypeValueBox.SelectedIndex == 0 ||
								edgeTypeValueBox.SelectedIndex == 1 ||
								edgeTypeValueBox.SelectedIndex == 3) ? false : true;
		}

		/// <summary>
		/// Disposes the designer container only on explicit disposal, then lets the base control
		/// release its own resources even if that step throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if( disposing )
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TankSideCreatePanel));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.topValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.baseValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.edgeTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.topGrooveTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.sideGrooveTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineRadius = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.textBoxWithHeadlineOffset = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineRightWidth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineLeftWidth = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineSlopeNum = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineSlopeDen = new ValleLia.Forms.Controls.ValueBox();
			this.slopeTypeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.topValueBox);
			this.groupBox1.Controls.Add(this.baseValueBox);
			this.groupBox1.Controls.Add(this.edgeTypeValueBox);
			this.groupBox1.Controls.Add(this.topGrooveTypeValueBox);
			this.groupBox1.Controls.Add(this.sideGrooveTypeValueBox);
			this.groupBox1.Controls.Add(this.textBoxWithHeadlineRadius);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// topValueBox
			// 
			this.topValueBox.Items.AddRange(new object[] {
            resources.GetString("topValueBox.Items"),
            resources.GetString("topValueBox.Items1")});
			resources.ApplyResources(this.topValueBox, "topValueBox");
			this.topValueBox.Name = "topValueBox";
			this.topValueBox.SelectedIndex = 0;
			this.topValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.topValueBox.SelectedIndexChanged += new System.EventHandler(this.topValueBox_SelectedChanged);
			// 
			// baseValueBox
			// 
			this.baseValueBox.Items.AddRange(new object[] {
            resources.GetString("baseValueBox.Items"),
            resources.GetString("baseValueBox.Items1")});
			resources.ApplyResources(this.baseValueBox, "baseValueBox");
			this.baseValueBox.Name = "baseValueBox";
			this.baseValueBox.SelectedIndex = 0;
			this.baseValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.baseValueBox.SelectedIndexChanged += new System.EventHandler(this.baseValueBox_SelectedChanged);
			// 
			// edgeTypeValueBox
			// 
			this.edgeTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("edgeTypeValueBox.Items"),
            resources.GetString("edgeTypeValueBox.Items1"),
            resources.GetString("edgeTypeValueBox.Items2"),
            resources.GetString("edgeTypeValueBox.Items3"),
            resources.GetString("edgeTypeValueBox.Items4")});
			resources.ApplyResources(this.edgeTypeValueBox, "edgeTypeValueBox");
			this.edgeTypeValueBox.Name = "edgeTypeValueBox";
			this.edgeTypeValueBox.SelectedIndex = 0;
			this.edgeTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.edgeTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.edgeTypeValueBox_SelectedChanged);
			// 
			// topGrooveTypeValueBox
			// 
			this.topGrooveTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("topGrooveTypeValueBox.Items"),
            resources.GetString("topGrooveTypeValueBox.Items1"),
            resources.GetString("topGrooveTypeValueBox.Items2")});
			resources.ApplyResources(this.topGrooveTypeValueBox, "topGrooveTypeValueBox");
			this.topGrooveTypeValueBox.Name = "topGrooveTypeValueBox";
			this.topGrooveTypeValueBox.SelectedIndex = 0;
			this.topGrooveTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.topGrooveTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.topGrooveTypeValueBox_SelectedChanged);
			// 
			// sideGrooveTypeValueBox
			// 
			this.sideGrooveTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("sideGrooveTypeValueBox.Items"),
            resources.GetString("sideGrooveTypeValueBox.Items1"),
            resources.GetString("sideGrooveTypeValueBox.Items2")});
			resources.ApplyResources(this.sideGrooveTypeValueBox, "sideGrooveTypeValueBox");
			this.sideGrooveTypeValueBox.Name = "sideGrooveTypeValueBox";
			this.sideGrooveTypeValueBox.SelectedIndex = 0;
			this.sideGrooveTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.sideGrooveTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.sideGrooveTypeValueBox_SelectedChanged);
			// 
			// textBoxWithHeadlineRadius
			// 
			resources.ApplyResources(this.textBoxWithHeadlineRadius, "textBoxWithHeadlineRadius");
			this.textBoxWithHeadlineRadius.Name = "textBoxWithHeadlineRadius";
			this.textBoxWithHeadlineRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineRadius.Enter += new System.EventHandler(this.textBoxWithHeadlineRadius_Enter);
			this.textBoxWithHeadlineRadius.Leave += new System.EventHandler(this.textBoxWithHeadlineRadius_Leave);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineOffset);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineRightWidth);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineLeftWidth);
			this.groupBox2.Controls.Add(this.textBoxWithHeadlineHeight);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// textBoxWithHeadlineOffset
			// 
			resources.ApplyResources(this.textBoxWithHeadlineOffset, "textBoxWithHeadlineOffset");
			this.textBoxWithHeadlineOffset.Name = "textBoxWithHeadlineOffset";
			this.textBoxWithHeadlineOffset.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineOffset.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset_Enter);
			this.textBoxWithHeadlineOffset.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset_Leave);
			// 
			// textBoxWithHeadlineRightWidth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineRightWidth, "textBoxWithHeadlineRightWidth");
			this.textBoxWithHeadlineRightWidth.Name = "textBoxWithHeadlineRightWidth";
			this.textBoxWithHeadlineRightWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineRightWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineRightWidth_Enter);
			this.textBoxWithHeadlineRightWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineRightWidth_Leave);
			// 
			// textBoxWithHeadlineLeftWidth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLeftWidth, "textBoxWithHeadlineLeftWidth");
			this.textBoxWithHeadlineLeftWidth.Name = "textBoxWithHeadlineLeftWidth";
			this.textBoxWithHeadlineLeftWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineLeftWidth.Enter += new System.EventHandler(this.textBoxWithHeadlineLeftWidth_Enter);
			this.textBoxWithHeadlineLeftWidth.Leave += new System.EventHandler(this.textBoxWithHeadlineLeftWidth_Leave);
			// 
			// textBoxWithHeadlineHeight
			// 
			resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
			this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
			this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineHeight.Enter += new System.EventHandler(this.textBoxWithHeadlineHeight_Enter);
			this.textBoxWithHeadlineHeight.Leave += new System.EventHandler(this.textBoxWithHeadlineHeight_Leave);
			// 
			// textBoxWithHeadlineSlopeNum
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSlopeNum, "textBoxWithHeadlineSlopeNum");
			this.textBoxWithHeadlineSlopeNum.Name = "textBoxWithHeadlineSlopeNum";
			this.textBoxWithHeadlineSlopeNum.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.textBoxWithHeadlineSlopeNum.Enter += new System.EventHandler(this.textBoxWithHeadlineSlopeNum_Enter);
			this.textBoxWithHeadlineSlopeNum.Leave += new System.EventHandler(this.textBoxWithHeadlineSlopeNum_Leave);
			// 
			// textBoxWithHeadlineSlopeDen
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSlopeDen, "textBoxWithHeadlineSlopeDen");
			this.textBoxWithHeadlineSlopeDen.Name = "textBoxWithHeadlineSlopeDen";
			this.textBoxWithHeadlineSlopeDen.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.textBoxWithHeadlineSlopeDen.Enter += new System.EventHandler(this.textBoxWithHeadlineSlopeDen_Enter);
			this.textBoxWithHeadlineSlopeDen.Leave += new System.EventHandler(this.textBoxWithHeadlineSlopeDen_Leave);
			// 
			// slopeTypeValueBox
			// 
			this.slopeTypeValueBox.Items.AddRange(new object[] {
            resources.GetString("slopeTypeValueBox.Items"),
            resources.GetString("slopeTypeValueBox.Items1"),
            resources.GetString("slopeTypeValueBox.Items2"),
            resources.GetString("slopeTypeValueBox.Items3")});
			resources.ApplyResources(this.slopeTypeValueBox, "slopeTypeValueBox");
			this.slopeTypeValueBox.Name = "slopeTypeValueBox";
			this.slopeTypeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.slopeTypeValueBox.SelectedIndexChanged += new System.EventHandler(this.slopeTypeValueBox_SelectedChanged);
			// 
			// TankSideCreatePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.slopeTypeValueBox);
			this.Controls.Add(this.textBoxWithHeadlineSlopeDen);
			this.Controls.Add(this.textBoxWithHeadlineSlopeNum);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "TankSideCreatePanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region パラメータ読み込み処理

		/// <summary>
		/// レジストリから値を読んでパラメータに設定する
		/// </summary>
		public virtual void AcquireParameters()
		{
			//デフォルトのレジストリデータを取得するには
			ArrBasePosition = Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankSide.ArrBasePosition", 0);
			// Each setter writes straight into its control, so loading also refreshes the visible
			// panel; a missing key falls back to the second argument, for example side groove
			// index 2 and top groove index 1.
			SideGrooveType	= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankSide.SideGrooveType", 2);
			TopGrooveType	= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankSide.TopGrooveType", 1);
			EdgeType		= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankSide.EdgeType", 0);
			Radius			= Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankSide.Radius", 100);
			// The two flags are stored under the Figure3DCreateModePanel prefix, not
			// Figure3DCreatePanel, and must be read and written with exactly these keys to find
			// previously saved values.
			BaseFlag		= Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.TankSide.BaseFlag", true);
			TopFlag			= Parameters.GetBoolean("CmdPanel.General.Figure3DCreateModePanel.TankSide.TopFlag", true);

			Height			= Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankSide.Height", 2000);
			RightWidth		= Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankSide.RightWidth", 250);
			LeftWidth		= Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankSide.LeftWidth", 250);
			GrooveOffset	= Parameters.GetDouble("CmdPanel.General.Figure3DCreatePanel.TankSide.GrooveOffset", 0);
			// The slope values use the Tank prefix rather than TankSide, so they share storage
			// with any code that reads or writes those same keys.
			SlopeDen		= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeDen", 2000);
			SlopeNum		= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeNum", 30);
			SlopeType		= Parameters.GetInt32("CmdPanel.General.Figure3DCreatePanel.TankSide.SlopeType", 0);
		}

		/// <summary>
		/// レジストリに値を保存する
		/// </summary>
		public virtual void UpdateParameters()
		{
			//デフォルトのレジストリデータを設定するには
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankSide.ArrBasePosition", ArrBasePosition);
			// Writes back under the same keys AcquireParameters reads; renaming a key in only one
			// of the two methods leaves the saved value unread.
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankSide.SideGrooveType", SideGrooveType);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankSide.TopGrooveType", TopGrooveType);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankSide.EdgeType", EdgeType);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankSide.Radius", Radius);
			Parameters.set_Boolean("CmdPanel.General.Figure3DCreateModePanel.TankSide.BaseFlag", BaseFlag);
			Parameters.set_Boolean("CmdPanel.General.Figure3DCreateModePanel.TankSide.TopFlag", TopFlag);

			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankSide.Height",Height);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankSide.RightWidth",RightWidth);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankSide.LeftWidth",LeftWidth);
			Parameters.set_Double("CmdPanel.General.Figure3DCreatePanel.TankSide.GrooveOffset",GrooveOffset);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeDen",SlopeDen);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.Tank.SlopeNum",SlopeNum);
			Parameters.set_Int32("CmdPanel.General.Figure3DCreatePanel.TankSide.SlopeType",SlopeType);
		}

		/// <summary>
		/// Runs every check rather than stopping at the first failure, so errs collects one message
		/// per failed rule; a null errs only skips the messages and the result is still returned.
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			// Height must be at least 0.01, so 0 and small values such as 0.005 fail, whereas the
			// widths and radius fail only below zero and accept exactly 0.
			bool isValid = true;
			
			//縦
			if (Height < 0.01)
			{
				isValid = false;
				if (errs != null)
					errs.Add("縦に0以下の数値は指定できません");
			}
			//横
			if (RightWidth < 0)
			{
				isValid = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}
			//横
			if(LeftWidth < 0)
			{
				isValid = false;
				if (errs != null)
					errs.Add("横に0以下の数値は指定できません");
			}
			//半径
			if (Radius < 0)
			{
				// Radius is checked whatever the edge type, even while its box is disabled, so a
				// negative stored radius fails validation for every edge type.
				isValid = false;
				if (errs != null)
					errs.Add("直径、もしくは半径に0以下の数値は指定できません");
			}

			// GrooveOffset and the slope values are not examined, so any value they hold passes.
			return isValid;
		}
		#endregion

		#region Enter移動対象に、コントロールを登録
		/// <summary>
		/// コントロールをEnterでフォーカス変えるグループに登録する
		/// </summary>
		/// <param name="list"></param>
		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			// The four boxes are added to group 0 in this order; the height, radius and offset
			// boxes are not registered.
			list.Add(this.textBoxWithHeadlineRightWidth, 0);
			list.Add(this.textBoxWithHeadlineLeftWidth, 0);
			list.Add(this.textBoxWithHeadlineSlopeDen, 0);
			list.Add(this.textBoxWithHeadlineSlopeNum, 0);
		}
		#endregion

		#region コントロールの情報入力および値設定イベント
		/// <summary>
		/// Each drop-down handler forwards to RadioChanged with the panel as sender and the
		/// original event arguments.
		/// </summary>
		private void sideGrooveTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.RadioChanged?.Invoke(this, e);
		}
		private void topGrooveTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.RadioChanged?.Invoke(this, e);
		}
		/// <summary>
		/// Recomputes the radius mask with the same rule as the constructor; the two places must
		/// change together.
		/// </summary>
		private void edgeTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			//半径だけは、ある特定の値のとき、マスク条件が発生する。
			textBoxWithHeadlineRadius.Enabled =
								(edgeTypeValueBox.SelectedIndex == 0 ||
								edgeTypeValueBox.SelectedIndex == 1 ||
								edgeTypeValueBox.SelectedIndex == 3) ? false : true;

			// Raised after the Enabled update, so listeners already see the radius box in its new
			// state.
			this.RadioChanged?.Invoke(this, e);
		}
		private void baseValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.RadioChanged?.Invoke(this, e);
		}
		private void topValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.RadioChanged?.Invoke(this, e);
		}
		private void slopeTypeValueBox_SelectedChanged(object sender, System.EventArgs e)
		{
			this.RadioChanged?.Invoke(this, e);
		}
		/// <summary>
		/// Enter handlers copy the box text into textBak before editing begins.
		/// </summary>
		private void textBoxWithHeadlineHeight_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineHeight.Text;
		}
		/// <summary>
		/// Leave handlers raise ParamChanged whether or not the text changed; listeners read the
		/// new value through the properties.
		/// </summary>
		private void textBoxWithHeadlineHeight_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineHeight, e);
		}

		private void textBoxWithHeadlineRightWidth_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineRightWidth.Text;
		}
		private void textBoxWithHeadlineRightWidth_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineRightWidth, e);
		}

		private void textBoxWithHeadlineLeftWidth_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineLeftWidth.Text;
		}
		private void textBoxWithHeadlineLeftWidth_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineLeftWidth, e);
		}

		private void textBoxWithHeadlineRadius_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineRadius.Text;
		}
		private void textBoxWithHeadlineRadius_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineRadius, e);
		}
		private void textBoxWithHeadlineOffset_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineOffset.Text;
		}
		private void textBoxWithHeadlineOffset_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineOffset, e);
		}
		private void textBoxWithHeadlineSlopeDen_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineSlopeDen.Text;
		}
		/// <summary>
		/// The slope boxes follow the same pattern as the size boxes: copy text on Enter, raise
		/// ParamChanged with the box as sender on Leave.
		/// </summary>
		private void textBoxWithHeadlineSlopeDen_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineSlopeDen, e);
		}
		private void textBoxWithHeadlineSlopeNum_Enter(object sender, System.EventArgs e)
		{
			textBak = this.textBoxWithHeadlineSlopeNum.Text;
		}
		private void textBoxWithHeadlineSlopeNum_Leave(object sender, System.EventArgs e)
		{
			this.ParamChanged?.Invoke(this.textBoxWithHeadlineSlopeNum, e);
		}
		#endregion
	}
}
