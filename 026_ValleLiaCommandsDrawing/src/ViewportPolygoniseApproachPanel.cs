/*
 * Provides the option panel for choosing a drawing approach: by two points, or by a center with a
 * height, width and base alignment. The type combo box drives ApproachType; choosing the center
 * approach enables the size boxes and alignment button and raises TypeChanged. AcquireParameters
 * fills the controls from saved values and UpdateParameters writes them back. Alignment and type
 * are kept in static fields for the running process, while height and width are stored through
 * Parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;
using static ValleLia.Application;
using ValleLia.Drawing.Text;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Drawing
{
	public class ViewportPolygoniseApproachPanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
    {
		public ViewportPolygoniseApproachPanel.Type ApproachType
		{
			get
			{
				// Combo index 1 maps to Center and any other index, including 0, to TwoPoints; the
				// setter writes 1 for Center and 0 otherwise.
				bool isCenter = this.flatComboBoxType.Selected == 1;
				ViewportPolygoniseApproachPanel.Type result;
				if (isCenter)
				{
					GC.KeepAlive(this);
					result = ViewportPolygoniseApproachPanel.Type.Center;
				}
				else
				{
					result = ViewportPolygoniseApproachPanel.Type.TwoPoints;
				}
				return result;
			}
			set
			{
				bool isCenter = value == ViewportPolygoniseApproachPanel.Type.Center;
				if (isCenter)
				{
					this.flatComboBoxType.Selected = 1;
				}
				else
				{
					this.flatComboBoxType.Selected = 0;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Declared as double, this hides the control's integer Height within this type, so
		/// this.Height here reads and writes the height value box, not the panel size; Width works
		/// the same way.
		/// </summary>
		public double Height
        {
			get
			{
				double valueDouble= this. valueBoxHeight.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this. valueBoxHeight.ValueDouble= value;
				GC.KeepAlive(this);
			}
		}

		public double Width
        {
			get
			{
				double valueDouble = this.valueBoxWidth.ValueDouble;
				GC.KeepAlive(this);
				return valueDouble;
			}
			set
			{
				this.valueBoxWidth.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public ValleLia.Drawing.Text.Alignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				this.alignment = value;
				// Each alignment selects the button image that shows it; LeftTop and any value not
				// listed fall to the LeftTop image.
				switch (value)
				{
				case ValleLia.Drawing.Text.Alignment.LeftBottom:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVLeftBottom";
					break;
				case ValleLia.Drawing.Text.Alignment.Bottom:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVBottom";
					break;
				case ValleLia.Drawing.Text.Alignment.RightBottom:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVRightBottom";
					break;
				case ValleLia.Drawing.Text.Alignment.Left:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVLeft";
					break;
				case ValleLia.Drawing.Text.Alignment.Center:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVCenter";
					break;
				case ValleLia.Drawing.Text.Alignment.Right:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVRight";
					break;
				case ValleLia.Drawing.Text.Alignment.Top:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVTop";
					break;
				case ValleLia.Drawing.Text.Alignment.RightTop:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVRightTop";
					break;
				case ValleLia.Drawing.Text.Alignment.LeftTop:
				default:
					this.flatButtonPosition.ButtonImageKey = "SteelAlignVLeftTop";
					break;
				}
				GC.KeepAlive(this);
			}
		}

		public event EventHandler TypeChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				this.typeChanged = (EventHandler)Delegate.Combine(this.typeChanged, value);
				GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				this.typeChanged = (EventHandler)Delegate.Remove(this.typeChanged, value);
				GC.KeepAlive(this);
			}
		}
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_TypeChanged(object value0, EventArgs value1)
        {
            var handler = this.typeChanged;
            if (null != handler) handler(value0, value1);
        }

        public virtual void AcquireParameters()
		{
			// Alignment and type come from static fields, so they carry over between panel
			// instances only within the running process; height and width default to 100 when
			// nothing is saved.
			this.Alignment = ViewportPolygoniseApproachPanel.prevAlignment;
			this.ApproachType = ViewportPolygoniseApproachPanel.prevApproachType;
			this. Height= Parameters.GetDouble("CmdPanel.Drawing.ViewportPolygoniseApproachPanel.Height", 100.0);
			this.Width = Parameters.GetDouble("CmdPanel.Drawing.ViewportPolygoniseApproachPanel.Width", 100.0);
			GC.KeepAlive(this);
		}

		public virtual void UpdateParameters() {
			ViewportPolygoniseApproachPanel.prevAlignment = this.Alignment;
			ViewportPolygoniseApproachPanel.prevApproachType = this.ApproachType;
			Parameters.set_Double("CmdPanel.Drawing.ViewportPolygoniseApproachPanel.Height", this.Height);
			Parameters.set_Double("CmdPanel.Drawing.ViewportPolygoniseApproachPanel.Width", this.Width);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Enter moves focus from the height box to the width box, both in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			list.Add(this.valueBoxHeight, 0);
			list.Add(this.valueBoxWidth, 0);
			GC.KeepAlive(this);
		}

		private void OnPositionDropDownClosed(object sender, EventArgs e)
		{
			// The drop-down's final alignment is copied back on close and the reference dropped,
			// so the next button click builds a fresh drop-down.
			TextCreatePanelAlignmentDropDown dropDown = this.positionDropDown;
			if (dropDown != null)
			{
				this.Alignment = dropDown.BaseAlignment;
				this.positionDropDown = null;
			}
		}

		private void FlatComboBoxType_SelectedChanged(object sender, EventArgs e)
		{
			bool isCenter = this.ApproachType == ViewportPolygoniseApproachPanel.Type.Center;
			// The size boxes and position button only apply to the center approach, so they are
			// disabled for two points; TypeChanged is raised after the controls are updated.
			this.valueBoxHeight.Enabled =  isCenter;
			this.valueBoxWidth.Enabled = isCenter;
			this.flatButtonPosition.Enabled=isCenter;
			this.raise_TypeChanged(this, e);
		}

		private void FlatButtonPosition_ButtonClick(object sender, EventArgs e)
		{
			this.positionDropDown = new TextCreatePanelAlignmentDropDown(false);
			this.positionDropDown.DropDownClosed += this.OnPositionDropDownClosed;
			// The drop-down is placed against the button's screen bounds and starts from the
			// current alignment.
			System.Drawing.Rectangle rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds(base.RectangleToScreen(this.flatButtonPosition.Bounds), this.positionDropDown.Size);
			this.positionDropDown.Bounds = rectangle;
			this.positionDropDown.BaseAlignment = this.Alignment;
			this.positionDropDown.Show(this);
		}

		public ViewportPolygoniseApproachPanel()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				this.Text = "作図方法";
				initialized = true;
			}
			finally
			{
				// If InitializeComponent or font setup throws, the partly built control is
				// disposed before the exception leaves the constructor.
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Designer components are released first; base disposal still runs in finally
					// if that throws.
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportPolygoniseApproachPanel));
			this.flatComboBoxType = new FlatComboBox();
			this.valueBoxHeight = new ValueBox();
			this.valueBoxWidth = new ValueBox();
			this.flatButtonPosition = new FlatButton();
			base.SuspendLayout();
			resources.ApplyResources(this.flatComboBoxType, "flatComboBoxType");
			this.flatComboBoxType.DropDownStyle = (FlatComboBox.DropDownStyleFlags.DropDownList);
			((FlatButton)this.flatComboBoxType).FlatStyle = false;
			this.flatComboBoxType.ItemImageKeyArray = new string[]
			{
				"RectangleTwoPoints",
				"CubeCenter"
			};
			this.flatComboBoxType.ItemWidth = 60;
			this.flatComboBoxType.Name = "flatComboBoxType";
			this.flatComboBoxType.Selected = 0;
			((FlatButton)this.flatComboBoxType).ShowImage = true;
			this.flatComboBoxType.SelectedChanged+=new System.EventHandler(FlatComboBoxType_SelectedChanged);
			resources.ApplyResources(this.valueBoxHeight, "valueBoxHeight");
			this.valueBoxHeight.Name = "valueBoxHeight";
			this.valueBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.valueBoxWidth, "valueBoxWidth");
			this.valueBoxWidth.Name = "valueBoxWidth";
			this.valueBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			resources.ApplyResources(this.flatButtonPosition, "flatButtonPosition");
			this.flatButtonPosition.DropDownButton = true;
			((FlatButton)this.flatButtonPosition).FlatStyle = false;
			this.flatButtonPosition.Name = "flatButtonPosition";
			((FlatButton)this.flatButtonPosition).ShowImage = true;
			this.flatButtonPosition.ButtonClick+=new System.EventHandler(FlatButtonPosition_ButtonClick);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = (AutoScaleMode.Dpi);
			ValleLia.Forms.Controls.FlatButton positionButton = this.flatButtonPosition;
			
			base.Controls.Add(positionButton);
			ValleLia.Forms.Controls.ValueBox widthBox = this.valueBoxWidth;
			base.Controls.Add(widthBox);
			ValleLia.Forms.Controls.ValueBox heightBox = this.valueBoxHeight;
			base.Controls.Add(heightBox);
			ValleLia.Forms.Controls.FlatComboBox typeComboBox = this.flatComboBoxType;
			
			base.Controls.Add(typeComboBox);
			this.Name = "ViewportPolygoniseApproachPanel";
			base.ResumeLayout(false);
		}

		private FlatComboBox flatComboBoxType;

		private ValueBox valueBoxHeight;

		private ValueBox valueBoxWidth;

		private FlatButton flatButtonPosition;

		private System.ComponentModel.Container components;

		/// <summary>
		/// Static, so shared by all instances; the initial defaults are Center alignment and the
		/// two-point approach.
		/// </summary>
		private static ValleLia.Drawing.Text.Alignment prevAlignment = ValleLia.Drawing.Text.Alignment.Center;

		private static ViewportPolygoniseApproachPanel.Type prevApproachType = ViewportPolygoniseApproachPanel.Type.TwoPoints;

		private ValleLia.Drawing.Text.Alignment alignment;

		private TextCreatePanelAlignmentDropDown positionDropDown;

		private EventHandler typeChanged;

		public enum Type
		{
			TwoPoints,
			Center,
			// ViewportPolygonise reads the two-point (vertex) approach under this name
			Size = TwoPoints
		}
	}
}
