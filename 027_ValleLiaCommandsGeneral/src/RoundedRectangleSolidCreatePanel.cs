/*
 * A Windows Forms panel that collects eight length values for a solid: width, thickness and corner
 * rounding for the faces labelled right and left, plus a height offset and a length. Each double
 * property reads or writes its text box directly, so the boxes are the only store of the values.
 * AcquireParameters fills the boxes from the application-wide Parameters store, falling back to
 * built-in defaults, and UpdateParameters writes them back under the same keys. Leaving any box
 * raises ParamChanged so listeners can react to edits, and MoveFocusByEnterKey registers the boxes
 * for Enter-key navigation.
 */
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using System.Windows.Forms;
using System.Collections.Specialized;
using ValleLia.Math;
using static ValleLia.Application;
namespace ValleLia.Commands.General
{
	/// <summary>
	/// The fields named Upper are labelled as the right face and those named Lower as the left
	/// face; keep that pairing when adding or renaming fields.
	/// </summary>
	public class RoundedRectangleSolidCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, ICommandFigurePanel, IMoveFocusByEnterKey
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeightOfUpper;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithWidthOfUpper;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeightOfLower;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithDepth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithWidthOfLower;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineOffset;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineLowerR;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineUpperR;
		/// <summary>
		/// 必要なデザイナ変数です
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>ParamChangedイベント</summary>
		public virtual event System.EventHandler ParamChanged;
		/// <summary>
		/// The handler is copied to a local first, so an unsubscribe between the null check and the
		/// call cannot lead to invoking null.
		/// </summary>
		protected virtual void raise_ParamChanged(object sender, System.EventArgs e)
		{
			System.EventHandler handler = ParamChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		/// <summary>RadioChangedイベント</summary>
		public virtual event System.EventHandler RadioChanged;
		/// <summary>
		/// This follows the same copy-then-invoke pattern as raise_ParamChanged.
		/// </summary>
		protected virtual void raise_RadioChanged(object sender, System.EventArgs e)
		{
			System.EventHandler handler = RadioChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		/// <summary>
		/// Every Enter handler overwrites this one slot, so it only ever holds the text of the box
		/// focused most recently.
		/// </summary>
		private string textBak;
		/// <summary>
		/// Backing field for ArrBasePosition; it starts at 0 until a caller sets it.
		/// </summary>
		private int arrBasePosition; // 配列位置基準

		public RoundedRectangleSolidCreatePanel()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			//
            // 画面狂い対策
            //
            DpiHelper.SetupDefaultFont(this);
            // This runs after the default font setup so the panel title is set on the fully
            // initialised control.
            base.Text = "作図方法";
		}

		/// <summary>
		/// 使用されているリソースに後始末を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// The finally block makes base.Dispose run even when disposing the designer components
			// throws.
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
				base.Dispose( disposing );
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
            this.textBoxWithHeightOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithWidthOfUpper = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeightOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithWidthOfLower = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithDepth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxWithHeadlineOffset = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineLowerR = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.textBoxWithHeadlineUpperR = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBoxWithHeightOfUpper
            // 
            this.textBoxWithHeightOfUpper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeightOfUpper.FormatString = "{0} mm";
            this.textBoxWithHeightOfUpper.HeadlineWidth = 100;
            this.textBoxWithHeightOfUpper.LabelText = "右面の厚み";
            this.textBoxWithHeightOfUpper.Location = new System.Drawing.Point(3, 36);
            this.textBoxWithHeightOfUpper.Name = "textBoxWithHeightOfUpper";
            this.textBoxWithHeightOfUpper.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithHeightOfUpper.TabIndex = 1;
            this.textBoxWithHeightOfUpper.Text = "100";
            this.textBoxWithHeightOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithHeightOfUpper.Leave += new System.EventHandler(this.textBoxWithHeightOfUpper_Leave);
            this.textBoxWithHeightOfUpper.Enter += new System.EventHandler(this.textBoxWithHeightOfUpper_Enter);
            // 
            // textBoxWithWidthOfUpper
            // 
            this.textBoxWithWidthOfUpper.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithWidthOfUpper.FormatString = "{0} mm";
            this.textBoxWithWidthOfUpper.HeadlineWidth = 100;
            this.textBoxWithWidthOfUpper.LabelText = "右面の幅";
            this.textBoxWithWidthOfUpper.Location = new System.Drawing.Point(3, 14);
            this.textBoxWithWidthOfUpper.Name = "textBoxWithWidthOfUpper";
            this.textBoxWithWidthOfUpper.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithWidthOfUpper.TabIndex = 0;
            this.textBoxWithWidthOfUpper.Text = "100";
            this.textBoxWithWidthOfUpper.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithWidthOfUpper.Leave += new System.EventHandler(this.textBoxWithWidthOfUpper_Leave);
            this.textBoxWithWidthOfUpper.Enter += new System.EventHandler(this.textBoxWithWidthOfUpper_Enter);
            // 
            // textBoxWithHeightOfLower
            // 
            this.textBoxWithHeightOfLower.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeightOfLower.FormatString = "{0} mm";
            this.textBoxWithHeightOfLower.HeadlineWidth = 100;
            this.textBoxWithHeightOfLower.LabelText = "左面の厚み";
            this.textBoxWithHeightOfLower.Location = new System.Drawing.Point(3, 102);
            this.textBoxWithHeightOfLower.Name = "textBoxWithHeightOfLower";
            this.textBoxWithHeightOfLower.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithHeightOfLower.TabIndex = 4;
            this.textBoxWithHeightOfLower.Text = "100";
            this.textBoxWithHeightOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithHeightOfLower.Leave += new System.EventHandler(this.textBoxWithHeightOfLower_Leave);
            this.textBoxWithHeightOfLower.Enter += new System.EventHandler(this.textBoxWithHeightOfLower_Enter);
            // 
            // textBoxWithWidthOfLower
            // 
            this.textBoxWithWidthOfLower.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithWidthOfLower.FormatString = "{0} mm";
            this.textBoxWithWidthOfLower.HeadlineWidth = 100;
            this.textBoxWithWidthOfLower.LabelText = "左面の幅";
            this.textBoxWithWidthOfLower.Location = new System.Drawing.Point(3, 80);
            this.textBoxWithWidthOfLower.Name = "textBoxWithWidthOfLower";
            this.textBoxWithWidthOfLower.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithWidthOfLower.TabIndex = 3;
            this.textBoxWithWidthOfLower.Text = "100";
            this.textBoxWithWidthOfLower.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithWidthOfLower.Leave += new System.EventHandler(this.textBoxWithWidthOfLower_Leave);
            this.textBoxWithWidthOfLower.Enter += new System.EventHandler(this.textBoxWithWidthOfLower_Enter);
            // 
            // textBoxWithDepth
            // 
            this.textBoxWithDepth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithDepth.FormatString = "{0} mm";
            this.textBoxWithDepth.HeadlineWidth = 100;
            this.textBoxWithDepth.LabelText = "長さ";
            this.textBoxWithDepth.Location = new System.Drawing.Point(3, 170);
            this.textBoxWithDepth.Name = "textBoxWithDepth";
            this.textBoxWithDepth.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithDepth.TabIndex = 7;
            this.textBoxWithDepth.Text = "100";
            this.textBoxWithDepth.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithDepth.Leave += new System.EventHandler(this.textBoxWithDepth_Leave);
            this.textBoxWithDepth.Enter += new System.EventHandler(this.textBoxWithDepth_Enter);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineOffset);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineLowerR);
            this.groupBox1.Controls.Add(this.textBoxWithHeadlineUpperR);
            this.groupBox1.Controls.Add(this.textBoxWithHeightOfUpper);
            this.groupBox1.Controls.Add(this.textBoxWithWidthOfUpper);
            this.groupBox1.Controls.Add(this.textBoxWithDepth);
            this.groupBox1.Controls.Add(this.textBoxWithHeightOfLower);
            this.groupBox1.Controls.Add(this.textBoxWithWidthOfLower);
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(254, 195);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "サイズ";
            // 
            // textBoxWithHeadlineOffset
            // 
            this.textBoxWithHeadlineOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineOffset.FormatString = "{0} mm";
            this.textBoxWithHeadlineOffset.HeadlineWidth = 100;
            this.textBoxWithHeadlineOffset.LabelText = "高さ方向ずれ";
            this.textBoxWithHeadlineOffset.Location = new System.Drawing.Point(3, 146);
            this.textBoxWithHeadlineOffset.Name = "textBoxWithHeadlineOffset";
            this.textBoxWithHeadlineOffset.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithHeadlineOffset.TabIndex = 6;
            this.textBoxWithHeadlineOffset.Text = "100";
            this.textBoxWithHeadlineOffset.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithHeadlineOffset.Leave += new System.EventHandler(this.textBoxWithHeadlineOffset_Leave);
            this.textBoxWithHeadlineOffset.Enter += new System.EventHandler(this.textBoxWithHeadlineOffset_Enter);
            // 
            // textBoxWithHeadlineLowerR
            // 
            this.textBoxWithHeadlineLowerR.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineLowerR.FormatString = "{0} mm";
            this.textBoxWithHeadlineLowerR.HeadlineWidth = 100;
            this.textBoxWithHeadlineLowerR.LabelText = "左面の角の丸め";
            this.textBoxWithHeadlineLowerR.Location = new System.Drawing.Point(3, 124);
            this.textBoxWithHeadlineLowerR.Name = "textBoxWithHeadlineLowerR";
            this.textBoxWithHeadlineLowerR.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithHeadlineLowerR.TabIndex = 5;
            this.textBoxWithHeadlineLowerR.Text = "100";
            this.textBoxWithHeadlineLowerR.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithHeadlineLowerR.Leave += new System.EventHandler(this.textBoxWithHeadlineLowerR_Leave);
            this.textBoxWithHeadlineLowerR.Enter += new System.EventHandler(this.textBoxWithHeadlineLowerR_Enter);
            // 
            // textBoxWithHeadlineUpperR
            // 
            this.textBoxWithHeadlineUpperR.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxWithHeadlineUpperR.FormatString = "{0} mm";
            this.textBoxWithHeadlineUpperR.HeadlineWidth = 100;
            this.textBoxWithHeadlineUpperR.LabelText = "右面の角の丸め";
            this.textBoxWithHeadlineUpperR.Location = new System.Drawing.Point(3, 58);
            this.textBoxWithHeadlineUpperR.Name = "textBoxWithHeadlineUpperR";
            this.textBoxWithHeadlineUpperR.Size = new System.Drawing.Size(248, 22);
            this.textBoxWithHeadlineUpperR.TabIndex = 2;
            this.textBoxWithHeadlineUpperR.Text = "100";
            this.textBoxWithHeadlineUpperR.ValueType = ValleLia.Forms.Controls.ValueType.Length;
            this.textBoxWithHeadlineUpperR.Leave += new System.EventHandler(this.textBoxWithHeadlineUpperR_Leave);
            this.textBoxWithHeadlineUpperR.Enter += new System.EventHandler(this.textBoxWithHeadlineUpperR_Enter);
            // 
            // RoundedRectangleSolidCreatePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "RoundedRectangleSolidCreatePanel";
            this.Size = new System.Drawing.Size(254, 199);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		#region ICommandChildPanel メンバ
		/// <summary>
		/// The getter always returns 0 and the setter discards its value, so the panel keeps no
		/// process type.
		/// </summary>
		public virtual int ProcessType
		{
		  // ダミー
			get
			{
				return 0;
			}
			set{}
		}

		/// <summary>
		/// 配列位置基準
		/// </summary>
		public virtual int ArrBasePosition
		{
			get {
				 return arrBasePosition;
			}
			set {
				arrBasePosition = value;
			}
		}
		#endregion
		/// <summary>
		/// None of these properties caches a value; reads and writes go straight to the text box's
		/// ValueDouble, so a setter immediately changes what the user sees.
		/// </summary>
		public double Offset {
			get {
				return textBoxWithHeadlineOffset.ValueDouble;	
			}
			set {
				textBoxWithHeadlineOffset.ValueDouble = value;
			}
		}		
		public double HeightOfUpper {
			get {
				return textBoxWithHeightOfUpper.ValueDouble;	
			}
			set {
				textBoxWithHeightOfUpper.ValueDouble = value;
			}
		}
		
		public double HeightOfLower {
			get {
				return textBoxWithHeightOfLower.ValueDouble;	
			}
			set {
				textBoxWithHeightOfLower.ValueDouble = value;
			}
		}		
		public double WidthOfUpper {
			get {
				return textBoxWithWidthOfUpper.ValueDouble;	
			}
			set {
				textBoxWithWidthOfUpper.ValueDouble = value;
			}
		}
		
		public double WidthOfLower {
			get {
				return textBoxWithWidthOfLower.ValueDouble;	
			}
			set {
				textBoxWithWidthOfLower.ValueDouble = value;
			}
		}	
				
		public double ROfUpper {
			get {
				return textBoxWithHeadlineUpperR.ValueDouble;
			}
			set {
				textBoxWithHeadlineUpperR.ValueDouble = value;
			}
		}		
		public double ROfLower {
			get {
				return textBoxWithHeadlineLowerR.ValueDouble;
			}
			set {
				textBoxWithHeadlineLowerR.ValueDouble = value;
			}
		}		
		
		public double Depth {
			get {
				return textBoxWithDepth.ValueDouble;	
			}
			set {
				textBoxWithDepth.ValueDouble = value;
			}
		}		

		/// <summary>
		/// パラメータの読込
		/// </summary>
		public virtual void AcquireParameters()
		{
			string widthOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.WidthOfUpper";
			// The designer text of "100" is replaced here. Upper width and thickness default to
			// 800, lower width, thickness and depth to 1000, both radii to 50, and the offset to
			// 0.
			WidthOfUpper = Parameters.GetDouble(widthOfUpper, 800.0);
			string heightOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.HeightOfUpper";
			HeightOfUpper = Parameters.GetDouble(heightOfUpper, 800.0);
			// The lower width and thickness use the bare Width and Height keys rather than
			// Lower-suffixed ones; these strings must stay identical to those in UpdateParameters
			// or saved values will not round-trip.
			string widthOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Width";
			WidthOfLower = Parameters.GetDouble(widthOfLower, 1000.0);
			string heightOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Height";
			HeightOfLower = Parameters.GetDouble(heightOfLower, 1000.0);
			string depth = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Depth";
			Depth = Parameters.GetDouble(depth, 1000.0);
			string rOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.ROfUpper";
			ROfUpper = Parameters.GetDouble(rOfUpper, 50.0);
			string rOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.ROfLower";
			ROfLower = Parameters.GetDouble(rOfLower, 50.0);		
			string offset = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Offset";
			Offset = Parameters.GetDouble(offset, 0.0);
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters()
		{
			string widthOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.WidthOfUpper";
			// Each key here mirrors one in AcquireParameters, so a value saved here is what the
			// next load reads back.
			Parameters.set_Double(widthOfUpper, WidthOfUpper);
			string heightOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.HeightOfUpper";
			Parameters.set_Double(heightOfUpper, HeightOfUpper);
			string widthOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Width";
			Parameters.set_Double(widthOfLower, WidthOfLower);
			string heightOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Height";
			Parameters.set_Double(heightOfLower, HeightOfLower);
			string depth = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Depth";
			Parameters.set_Double(depth, Depth);
			string rOfUpper = "CmdPanel.General.Figure3DCreatePanel.CubeLean.ROfUpper";
			Parameters.set_Double(rOfUpper, ROfUpper);
			string rOfLower = "CmdPanel.General.Figure3DCreatePanel.CubeLean.ROfLower";
			Parameters.set_Double(rOfLower, ROfLower);			
			string offset = "CmdPanel.General.Figure3DCreatePanel.CubeLean.Offset";
			Parameters.set_Double(offset, Offset);			
		}

		/// <summary>
		/// パラメータの検査
		/// </summary>
		public virtual bool CheckParameters(StringCollection errs)
		{
			// Any combination of values is accepted, and errs is left untouched.
			return true;
		}

		/// <summary>
		/// Every box goes into group 0. The order matches the TabIndex order from 0 to 7: right
		/// width, thickness and radius, then left width, thickness and radius, then offset and
		/// length.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) 
		{
			list.Add(this.textBoxWithWidthOfUpper, 0);	
			list.Add(this.textBoxWithHeightOfUpper, 0);
			list.Add(this.textBoxWithHeadlineUpperR, 0);
			list.Add(this.textBoxWithWidthOfLower, 0);
			list.Add(this.textBoxWithHeightOfLower, 0);
			list.Add(this.textBoxWithHeadlineLowerR, 0);		
			list.Add(this.textBoxWithHeadlineOffset, 0);
			list.Add(this.textBoxWithDepth, 0);	
		}

		/// <summary>
		/// The Enter handlers store the focused box's current text before editing begins.
		/// </summary>
		private void textBoxWithHeightOfUpper_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeightOfUpper.Text;
		}

		/// <summary>
		/// The Leave handlers raise ParamChanged with the panel as sender on every focus loss,
		/// whether or not the text changed, so listeners must tolerate repeated notifications.
		/// </summary>
		private void textBoxWithHeightOfUpper_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithWidthOfUpper_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithWidthOfUpper.Text;
		}

		private void textBoxWithWidthOfUpper_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithHeightOfLower_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeightOfLower.Text;
		}

		private void textBoxWithHeightOfLower_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithWidthOfLower_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithWidthOfLower.Text;
		}

		private void textBoxWithWidthOfLower_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithDepth_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithDepth.Text;
		}

		private void textBoxWithDepth_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		/// <summary>
		/// The left radius box sits between left thickness and offset in both the layout and the
		/// Enter-key order.
		/// </summary>
		private void textBoxWithHeadlineLowerR_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineLowerR.Text;
		}

		private void textBoxWithHeadlineLowerR_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithHeadlineOffset_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineOffset.Text;
		}

		private void textBoxWithHeadlineOffset_Leave(object sender, System.EventArgs e)
		{
			raise_ParamChanged(this,e);
		}

		private void textBoxWithHeadlineUpperR_Enter(object sender, System.EventArgs e)
		{
			this.textBak = this.textBoxWithHeadlineUpperR.Text;
		}

		private void textBoxWithHeadlineUpperR_Leave(object sender, System.EventArgs e)
		{
			// As with the other boxes, leaving the right radius box notifies listeners through
			// ParamChanged.
			raise_ParamChanged(this,e);
		}
	}
}
