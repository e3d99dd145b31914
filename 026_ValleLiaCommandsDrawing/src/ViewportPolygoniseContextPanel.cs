/*
 * A user control that shows and edits the settings held by the ViewportPolygoniseApproachPanel it
 * is given: approach type, height, width and a nine-way alignment. The constructor builds the
 * controls and then copies the panel's current values into them through Initialize. While that
 * copy runs, isInitializing makes the change and click handlers skip writing anything back. After
 * that, each handler pushes its control's new value straight to the panel. Selecting the second
 * approach item enables the size boxes and the alignment buttons, and selecting the first disables
 * them.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ViewportPolygoniseContextPanel の概略の説明です。
	/// </summary>
	public class ViewportPolygoniseContextPanel : UserControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Item index 0 stands for Type.TwoPoints and index 1 for Type.Center, as ApproachType maps
		/// them.
		/// </summary>
		private FlatComboBox flatComboBoxType;
		private ValueBox valueBoxHeight;
		private ValueBox valueBoxWidth;
		private GroupBox groupBox1;
		private FlatButton buttonAlignVRightBottom;
		private FlatButton buttonAlignVCenter;
		private FlatButton buttonAlignVBottom;
		private FlatButton buttonAlignVLeftTop;
		private FlatButton buttonAlignVLeftBottom;
		private FlatButton buttonAlignVTop;
		private FlatButton buttonAlignVRight;
		private FlatButton buttonAlignVRightTop;
		private FlatButton buttonAlignVLeft;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owner of the settings: Initialize reads from it, and every handler writes to it.
		/// </summary>
		private ViewportPolygoniseApproachPanel panel;
		/// <summary>
		/// True only while Initialize copies values in, so handlers fired by that copy do not write
		/// the same values back to the panel.
		/// </summary>
		private bool isInitializing;

		public ViewportPolygoniseContextPanel(ViewportPolygoniseApproachPanel panel)
		{
			// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			// This must be assigned before Initialize, which reads every value from this panel.
			this.panel = panel;

			Initialize();
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewportPolygoniseContextPanel));
			this.flatComboBoxType = new FlatComboBox();
			this.valueBoxHeight = new ValueBox();
			this.valueBoxWidth = new ValueBox();
			this.groupBox1 = new GroupBox();
			this.buttonAlignVRightBottom = new FlatButton();
			this.buttonAlignVCenter = new FlatButton();
			this.buttonAlignVBottom = new FlatButton();
			this.buttonAlignVLeftTop = new FlatButton();
			this.buttonAlignVLeftBottom = new FlatButton();
			this.buttonAlignVTop = new FlatButton();
			this.buttonAlignVRight = new FlatButton();
			this.buttonAlignVRightTop = new FlatButton();
			this.buttonAlignVLeft = new FlatButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flatComboBoxType
			// 
			resources.ApplyResources(this.flatComboBoxType, "flatComboBoxType");
			this.flatComboBoxType.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxType.FlatStyle = false;
			this.flatComboBoxType.ItemImageKeyArray = new string[] {
        "RectangleTwoPoints",
        "CubeCenter"};
			this.flatComboBoxType.ItemWidth = 60;
			this.flatComboBoxType.Name = "flatComboBoxType";
			this.flatComboBoxType.Selected = 0;
			this.flatComboBoxType.ShowImage = true;
			this.flatComboBoxType.SelectedChanged += new System.EventHandler(this.FlatComboBoxType_SelectedChanged);
			// 
			// valueBoxHeight
			// 
			resources.ApplyResources(this.valueBoxHeight, "valueBoxHeight");
			this.valueBoxHeight.Name = "valueBoxHeight";
			this.valueBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.valueBoxHeight.ValueChanged += new System.EventHandler(this.ValueBoxHeight_ValueChanged);
			// 
			// valueBoxWidth
			// 
			resources.ApplyResources(this.valueBoxWidth, "valueBoxWidth");
			this.valueBoxWidth.Name = "valueBoxWidth";
			this.valueBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.valueBoxWidth.ValueChanged += new System.EventHandler(this.ValueBoxWidth_ValueChanged);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.AddRange(new Control[] {
            this.buttonAlignVRightBottom,
            this.buttonAlignVCenter,
            this.buttonAlignVBottom,
            this.buttonAlignVLeftTop,
            this.buttonAlignVLeftBottom,
            this.buttonAlignVTop,
            this.buttonAlignVRight,
            this.buttonAlignVRightTop,
            this.buttonAlignVLeft});
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.ButtonAlignVRightBottom_ButtonClick);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.ButtonAlignVCenter_ButtonClick);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.ButtonAlignVBottom_ButtonClick);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.ButtonAlignVLeftTop_ButtonClick);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.ButtonAlignVLeftBottom_ButtonClick);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.ButtonAlignVTop_ButtonClick);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.ButtonAlignVRight_ButtonClick);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.ButtonAlignVRightTop_ButtonClick);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.ButtonAlignVLeft_ButtonClick);
			// 
			// ViewportPolygoniseContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.AddRange(new Control[] {
            this.groupBox1,
            this.valueBoxWidth,
            this.valueBoxHeight,
            this.flatComboBoxType});
			this.Name = "ViewportPolygoniseContextPanel";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		// ===========================================================================
		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>
		/// The type.
		/// </value>
		// ===========================================================================
		public ViewportPolygoniseApproachPanel.Type ApproachType
		{
			get
			{
				// Any index other than 1, including 0, maps to TwoPoints.
				return
					(this.flatComboBoxType.Selected == 1) ?
					ViewportPolygoniseApproachPanel.Type.Center :
					ViewportPolygoniseApproachPanel.Type.TwoPoints;
			}
			set
			{
				// Every value other than Center selects index 0, so TwoPoints and any other value
				// read back as TwoPoints.
				if (value == ViewportPolygoniseApproachPanel.Type.Center)
				{
					this.flatComboBoxType.Selected = 1;
				}
				else
				{
					this.flatComboBoxType.Selected = 0;
				}
			}
		}

		// ===========================================================================
		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		/// <value>
		/// The height.
		/// </value>
		// ===========================================================================
		public double Height
		{
			// This double property hides the inherited Control.Height, so code that holds this
			// object as a Control gets the pixel height instead.
			get
			{
				return this.valueBoxHeight.ValueDouble;
			}
			set
			{
				this.valueBoxHeight.ValueDouble = value;
			}
		}

		// ===========================================================================
		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>
		/// The width.
		/// </value>
		// ===========================================================================
		public double Width
		{
			// This hides the inherited Control.Width in the same way as Height hides
			// Control.Height.
			get
			{
				return this.valueBoxWidth.ValueDouble;
			}
			set
			{
				this.valueBoxWidth.ValueDouble = value;
			}
		}

		// ===========================================================================
		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		/// <value>
		/// The alignment.
		/// </value>
		// ===========================================================================
		public Alignment Alignment
		{
			get
			{
				// The buttons are tested in a fixed order, and the first checked one wins. If none
				// is checked, or only the centre one, the result is Center.
				if (this.buttonAlignVRightTop.Checked)
				{
					return Alignment.RightTop;
				}

				if (this.buttonAlignVTop.Checked)
				{
					return Alignment.Top;
				}

				if (this.buttonAlignVLeftTop.Checked)
				{
					return Alignment.LeftTop;
				}

				if (this.buttonAlignVRight.Checked)
				{
					return Alignment.Right;
				}

				if (this.buttonAlignVLeft.Checked)
				{
					return Alignment.Left;
				}

				if (this.buttonAlignVRightBottom.Checked)
				{
					return Alignment.RightBottom;
				}

				if (this.buttonAlignVBottom.Checked)
				{
					return Alignment.Bottom;
				}

				if (this.buttonAlignVLeftBottom.Checked)
				{
					return Alignment.LeftBottom;
				}

				return Alignment.Center;
			}
			set
			{
				// All nine buttons are cleared first, so exactly one stays checked afterwards.
				this.buttonAlignVRightTop.Checked = false;
				this.buttonAlignVTop.Checked = false;
				this.buttonAlignVLeftTop.Checked = false;
				this.buttonAlignVRight.Checked = false;
				this.buttonAlignVCenter.Checked = false;
				this.buttonAlignVLeft.Checked = false;
				this.buttonAlignVRightBottom.Checked = false;
				this.buttonAlignVBottom.Checked = false;
				this.buttonAlignVLeftBottom.Checked = false;

				switch (value)
				{
					case Alignment.LeftBottom:
						this.buttonAlignVLeftBottom.Checked = true;
						break;
					case Alignment.Bottom:
						this.buttonAlignVBottom.Checked = true;
						break;
					case Alignment.RightBottom:
						this.buttonAlignVRightBottom.Checked = true;
						break;
					case Alignment.Left:
						this.buttonAlignVLeft.Checked = true;
						break;
					case Alignment.Right:
						this.buttonAlignVRight.Checked = true;
						break;
					case Alignment.LeftTop:
						this.buttonAlignVLeftTop.Checked = true;
						break;
					case Alignment.Top:
						this.buttonAlignVTop.Checked = true;
						break;
					case Alignment.RightTop:
						this.buttonAlignVRightTop.Checked = true;
						break;
					// Center and any value not listed above check the centre button.
					default:
						this.buttonAlignVCenter.Checked = true;
						break;
				}
			}
		}

		// ===========================================================================
		/// <summary>
		/// Enter キーでフォーカスを移動するコントロールを登録する。
		/// </summary>
		// ===========================================================================
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Height is registered before width with the same second argument, and the order
			// decides where Enter moves focus.
			list.Add(this.valueBoxHeight, 0);
			list.Add(this.valueBoxWidth, 0);
		}

		// ===========================================================================
		/// <summary>
		/// 初期化する。
		/// </summary>
		// ===========================================================================
		void Initialize()
		{
			// Set before any property is assigned, so that ValueChanged or SelectedChanged raised
			// by the assignments below is ignored.
			this.isInitializing = true;

			this.ApproachType = this.panel.ApproachType;

			this.Height = this.panel.Height;
			this.Width = this.panel.Width;

			this.Alignment = this.panel.Alignment;

			// Cleared only after all four values are copied. From here on, user edits reach the
			// panel.
			this.isInitializing = false;
		}

		private void FlatComboBoxType_SelectedChanged(object sender, EventArgs e)
		{
			// Size and alignment apply only to the Center approach. For TwoPoints these controls
			// are disabled.
			bool b = (this.ApproachType == ViewportPolygoniseApproachPanel.Type.Center);

			this.valueBoxHeight.Enabled = b;
			this.valueBoxWidth.Enabled = b;
			this.groupBox1.Enabled = b;

			// The enabled state is updated even during Initialize. Only the write back to the
			// panel is skipped.
			if (!this.isInitializing)
			{
				this.panel.ApproachType = this.ApproachType;
			}
		}

		private void ValueBoxHeight_ValueChanged(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				// Each edit is passed on at once. No separate apply step exists.
				this.panel.Height = this.Height;
			}
		}

		private void ValueBoxWidth_ValueChanged(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.panel.Width = this.Width;
			}
		}

		private void ButtonAlignVLeftTop_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				// Setting this.Alignment first unchecks the other eight buttons. The panel then
				// gets the same value, so the two stay in step. The other alignment handlers
				// follow the same pattern.
				this.Alignment = Alignment.LeftTop;
				this.panel.Alignment = Alignment.LeftTop;
			}
		}

		private void ButtonAlignVTop_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.Top;
				this.panel.Alignment = Alignment.Top;
			}
		}

		private void ButtonAlignVRightTop_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.RightTop;
				this.panel.Alignment = Alignment.RightTop;
			}
		}

		private void ButtonAlignVLeft_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.Left;
				this.panel.Alignment = Alignment.Left;
			}
		}

		private void ButtonAlignVCenter_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				// Choosing Center checks the centre button explicitly, although the Alignment
				// getter would also return Center with no button checked.
				this.Alignment = Alignment.Center;
				this.panel.Alignment = Alignment.Center;
			}
		}

		private void ButtonAlignVRight_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.Right;
				this.panel.Alignment = Alignment.Right;
			}
		}

		private void ButtonAlignVLeftBottom_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.LeftBottom;
				this.panel.Alignment = Alignment.LeftBottom;
			}
		}

		private void ButtonAlignVBottom_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.Bottom;
				this.panel.Alignment = Alignment.Bottom;
			}
		}

		private void ButtonAlignVRightBottom_ButtonClick(object sender, EventArgs e)
		{
			if (!this.isInitializing)
			{
				this.Alignment = Alignment.RightBottom;
				this.panel.Alignment = Alignment.RightBottom;
			}
		}
	}
}
