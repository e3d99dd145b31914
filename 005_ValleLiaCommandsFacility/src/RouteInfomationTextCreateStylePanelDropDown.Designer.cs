using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using static ValleLia.Entities.Facility.RouteInfomationText;
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
    public class RouteInfomationTextCreateStylePanelDropDown : Form
    {
		
		
		#region Fields
		private FlatButton buttonModeLeadline1;
		private FlatButton buttonModeLeadline2;
		private FlatButton buttonModeCenter;
		private FlatButton buttonModeRoute;
		private FlatButton buttonModeFree;
		private FlatButton buttonDuctLead;
		private EdgeMarkComboBox comboBoxEdgeMark;
		private FlatButton buttonArrowSize;
		private GroupBox groupBox1;
		private ComboBoxWithHeadline comboBoxAngle;
		private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
		private ComboBoxWithHeadline comboBoxDecoration;
		private GroupBox groupBox3;
		private CheckBox checkBoxMultiSelect;
		private CheckBox checkBoxFixPos;
		private FlatComboBox comboBoxLineType;
		private System.ComponentModel.Container components;
		private DuctLeadType pipeLead;
		private DuctLeadType ductLead;
		private DuctLeadType spiralLead;
		private DuctLeadType cablerackLead;
		private DuctLeadType tubeLead;
		private string formatType;
		private TextCreatePanelArrowDropDown dlg;
		private EdgeMark.Type arrowType;
		private DecorationType decorationOfFree;
		private DecorationType decorationOfLeadLine;
		private double arrowWidth;
		private double arrowLength;
		private double arrowDiameter;
		private double firstAngle;
		private int firstRadioTypeIndex;
		private bool firstMultiSelect;
		#endregion
		
		
		#region Constructors
        public RouteInfomationTextCreateStylePanelDropDown(string formatType)
            : base()
        {
            bool succeeded = false;
            try
            {
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.formatType = formatType;
                //--初期化--
                {
                    // テキスト出力スタイル
                    string cName = "TextDecoration";
                    ValueList valueList = Application.ValueLists[cName];
                    if (valueList != null)
                        comboBoxDecoration.Items.AddRange(valueList.GetNameArray());

                    ValueList valueListArrow = Application.ValueLists["TextCreateContext.arrowComboBox"];
                    if (valueListArrow != null)
                        comboBoxLineType.Items.AddRange(valueListArrow.GetNameArray());

                    comboBoxAngle.Items.Add("45");
                    comboBoxAngle.Items.Add("60");
                    comboBoxAngle.Items.Add("90");

                    comboBoxEdgeMark.SelectedEdgeMarkName = "";

                    if (IsNumberTypeRouteText(formatType))
                        checkBoxMultiSelect.Visible = false;
                    if (formatType == "CellNumber")
                    {
                        groupBox3.Visible = false;
                        buttonDuctLead.Visible = false;
                    }
                    if (formatType == "WiringLength")
                    {
                        buttonModeLeadline2.Visible = false;
                        buttonModeRoute.Visible = false;

                        buttonModeCenter.Top = buttonModeLeadline1.Bottom;
                        buttonModeFree.Top = buttonModeCenter.Bottom;
                        int b = checkBoxFixPos.Bottom;
                        this.Height = DpiHelper.ToDevice(8) + b;
                        buttonDuctLead.Visible = false;
                        comboBoxAngle.Visible = false;
                    }
                }
                GC.KeepAlive(this);
                succeeded = true;
            }
			finally
			{
				if (!succeeded)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion
		
		
		#region Destructor
        private void DisposeComponents()
		{
			if ((components != null))
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		#endregion


        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationTextCreateStylePanelDropDown));
            buttonModeLeadline1 = new ValleLia.Forms.Controls.FlatButton();
            buttonModeLeadline2 = new ValleLia.Forms.Controls.FlatButton();
            buttonModeCenter = new ValleLia.Forms.Controls.FlatButton();
            buttonModeRoute = new ValleLia.Forms.Controls.FlatButton();
            buttonModeFree = new ValleLia.Forms.Controls.FlatButton();
            buttonDuctLead = new ValleLia.Forms.Controls.FlatButton();
            comboBoxEdgeMark = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            buttonArrowSize = new ValleLia.Forms.Controls.FlatButton();
            groupBox1 = new System.Windows.Forms.GroupBox();
            comboBoxLineType = new ValleLia.Forms.Controls.FlatComboBox();
            checkBoxMultiSelect = new System.Windows.Forms.CheckBox();
            comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            textBoxWithHeadlineDecorationSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            comboBoxDecoration = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            groupBox3 = new System.Windows.Forms.GroupBox();
            checkBoxFixPos = new System.Windows.Forms.CheckBox();
            groupBox1.SuspendLayout();
            groupBox3.SuspendLayout();
            SuspendLayout();
            //
            // buttonModeLeadline1
            //
            resources.ApplyResources(buttonModeLeadline1, "buttonModeLeadline1");
            buttonModeLeadline1.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleLeadline1";
            buttonModeLeadline1.LargeImage = true;
            buttonModeLeadline1.Name = "buttonModeLeadline1";
            buttonModeLeadline1.ShowImage = true;
            buttonModeLeadline1.Vertical = true;
            buttonModeLeadline1.ButtonClick += new System.EventHandler(buttonModeLeadline1_Click);
            //
            // buttonModeLeadline2
            //
            resources.ApplyResources(buttonModeLeadline2, "buttonModeLeadline2");
            buttonModeLeadline2.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleLeadline2";
            buttonModeLeadline2.LargeImage = true;
            buttonModeLeadline2.Name = "buttonModeLeadline2";
            buttonModeLeadline2.ShowImage = true;
            buttonModeLeadline2.Vertical = true;
            buttonModeLeadline2.ButtonClick += new System.EventHandler(buttonModeLeadline2_Click);
            //
            // buttonModeCenter
            //
            resources.ApplyResources(buttonModeCenter, "buttonModeCenter");
            buttonModeCenter.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleCenter";
            buttonModeCenter.LargeImage = true;
            buttonModeCenter.Name = "buttonModeCenter";
            buttonModeCenter.ShowImage = true;
            buttonModeCenter.Vertical = true;
            buttonModeCenter.ButtonClick += new System.EventHandler(buttonModeCenter_Click);
            //
            // buttonModeRoute
            //
            resources.ApplyResources(buttonModeRoute, "buttonModeRoute");
            buttonModeRoute.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleRoute";
            buttonModeRoute.LargeImage = true;
            buttonModeRoute.Name = "buttonModeRoute";
            buttonModeRoute.ShowImage = true;
            buttonModeRoute.Vertical = true;
            buttonModeRoute.ButtonClick += new System.EventHandler(buttonModeRoute_Click);
            //
            // buttonModeFree
            //
            resources.ApplyResources(buttonModeFree, "buttonModeFree");
            buttonModeFree.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleFree";
            buttonModeFree.LargeImage = true;
            buttonModeFree.Name = "buttonModeFree";
            buttonModeFree.ShowImage = true;
            buttonModeFree.Vertical = true;
            buttonModeFree.ButtonClick += new System.EventHandler(buttonModeFree_Click);
            //
            // buttonDuctLead
            //
            resources.ApplyResources(buttonDuctLead, "buttonDuctLead");
            buttonDuctLead.DropDownButton = true;
            buttonDuctLead.Name = "buttonDuctLead";
            buttonDuctLead.ButtonClick += new System.EventHandler(buttonDuctLead_Click);
            //
            // comboBoxEdgeMark
            //
            resources.ApplyResources(comboBoxEdgeMark, "comboBoxEdgeMark");
            comboBoxEdgeMark.BoxOnly = true;
            comboBoxEdgeMark.Name = "comboBoxEdgeMark";
            //
            // buttonArrowSize
            //
            resources.ApplyResources(buttonArrowSize, "buttonArrowSize");
            buttonArrowSize.DropDownButton = true;
            buttonArrowSize.Name = "buttonArrowSize";
            buttonArrowSize.ButtonClick += new System.EventHandler(buttonArrowSize_Click);
            //
            // groupBox1
            //
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(comboBoxLineType);
            groupBox1.Controls.Add(checkBoxMultiSelect);
            groupBox1.Controls.Add(comboBoxEdgeMark);
            groupBox1.Controls.Add(comboBoxAngle);
            groupBox1.Controls.Add(buttonArrowSize);
            groupBox1.Controls.Add(buttonDuctLead);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            //
            // comboBoxLineType
            //
            resources.ApplyResources(comboBoxLineType, "comboBoxLineType");
            comboBoxLineType.ItemImageKeyArray = new string[0];
            comboBoxLineType.ItemWidth = 60;
            comboBoxLineType.Name = "comboBoxLineType";
            comboBoxLineType.SelectedChanged += new System.EventHandler(comboBoxLineType_SelectedChanged);
            //
            // checkBoxMultiSelect
            //
            resources.ApplyResources(checkBoxMultiSelect, "checkBoxMultiSelect");
            checkBoxMultiSelect.Name = "checkBoxMultiSelect";
            checkBoxMultiSelect.UseVisualStyleBackColor = true;
            //
            // comboBoxAngle
            //
            resources.ApplyResources(comboBoxAngle, "comboBoxAngle");
            comboBoxAngle.Name = "comboBoxAngle";
            comboBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // textBoxWithHeadlineDecorationSize
            //
            resources.ApplyResources(textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
            textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
            textBoxWithHeadlineDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            //
            // comboBoxDecoration
            //
            resources.ApplyResources(comboBoxDecoration, "comboBoxDecoration");
            comboBoxDecoration.Name = "comboBoxDecoration";
            comboBoxDecoration.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            comboBoxDecoration.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(comboBoxDecoration_SelectedIndexChanged);
            //
            // groupBox3
            //
            resources.ApplyResources(groupBox3, "groupBox3");
            groupBox3.Controls.Add(comboBoxDecoration);
            groupBox3.Controls.Add(textBoxWithHeadlineDecorationSize);
            groupBox3.Name = "groupBox3";
            groupBox3.TabStop = false;
            //
            // checkBoxFixPos
            //
            resources.ApplyResources(checkBoxFixPos, "checkBoxFixPos");
            checkBoxFixPos.Name = "checkBoxFixPos";
            checkBoxFixPos.UseVisualStyleBackColor = true;
            //
            // RouteInfomationTextCreateStylePanelDropDown
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ControlBox = false;
            Controls.Add(checkBoxFixPos);
            Controls.Add(groupBox3);
            Controls.Add(groupBox1);
            Controls.Add(buttonModeFree);
            Controls.Add(buttonModeRoute);
            Controls.Add(buttonModeCenter);
            Controls.Add(buttonModeLeadline2);
            Controls.Add(buttonModeLeadline1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RouteInfomationTextCreateStylePanelDropDown";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new System.EventHandler(RouteInfomationTextCreateStylePanelDropDown_Load);
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox3.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Designer
        #region Events

        private void buttonArrowSize_Click(object sender, System.EventArgs e)
        {
            Rectangle rect =  this.buttonArrowSize.ClientRectangle;
            rect.Width -= 1;
            rect.Height -= 1;
            dlg =  new TextCreatePanelArrowDropDown();
            dlg.DropDownClosed += OnArrowSizeDropClosed;
            Size sz = dlg.Size;
            Rectangle bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.buttonArrowSize.RectangleToScreen(rect), sz);
            dlg.Bounds =  bounds;
            dlg.ArrowWidth =  this.ArrowWidth;
            dlg.ArrowLength =  this.ArrowLength;
            dlg.ArrowDiameter =  this.ArrowDiameter;
            dlg.ArrowType =  this.ArrowType;
            dlg.Show(this);
        }

        private void buttonModeLeadline1_Click(object sender, System.EventArgs e)
        {
            SetRadioTypeIndex(0);
        }

        private void buttonModeLeadline2_Click(object sender, System.EventArgs e)
        {
            SetRadioTypeIndex(1);
        }

        private void buttonModeCenter_Click(object sender, System.EventArgs e)
        {
            SetRadioTypeIndex(2);
        }

        private void buttonModeRoute_Click(object sender, System.EventArgs e)
        {
            SetRadioTypeIndex(3);
        }

        private void buttonModeFree_Click(object sender, System.EventArgs e)
        {
            SetRadioTypeIndex(4);
        }

        private void buttonDuctLead_Click(object sender, System.EventArgs e)
        {
            DuctLeadDropDown();
        }

        private void comboBoxDecoration_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //decorationSetting
            if (RadioTypeIndex <= 1)
            {
                DecorationOfLeadLine = Decoration;
            }
            else
            {
                DecorationOfFree =  Decoration;
            }

            textBoxWithHeadlineDecorationSize.Enabled =  DecorationType.Box == Decoration;
            GC.KeepAlive(this);
        }

        private void comboBoxLineType_SelectedChanged(object sender, System.EventArgs e)
        {
            raise_LeadLineTypeChanged(this, null);
        }

        private void RouteInfomationTextCreateStylePanelDropDown_Load(object sender, System.EventArgs e)
        {
            firstAngle =  Angle;
            firstRadioTypeIndex = RadioTypeIndex;
            firstMultiSelect = MultiSelect;
        }

        #endregion Events
        #region Methods
        protected void DuctLeadDropDown()
		{
			Rectangle rectangle = this.buttonDuctLead.ClientRectangle;
			rectangle.Width--;
			rectangle.Height--;
			string category = this.formatType;
            if (category == "FabricateNumber" || this.formatType == "CellNumber")
			{
				category = "Pipe";
			}
			RouteInfomationTextCreateDuctLeadDropDown dropDown =  new RouteInfomationTextCreateDuctLeadDropDown();
			Rectangle bounds = this.buttonDuctLead.RectangleToScreen(rectangle);
            dropDown.SetCellData(bounds, category, PipeLead.ToString(), DuctLead.ToString(), SpiralLead.ToString(), CablerackLead.ToString(), TubeLead.ToString(), OnDuctLeadDropChanged);
			dropDown.Show(this);
		}

		protected void OnDuctLeadDropChanged(string valuePipe, string valueDuct, string valueSpiral, string valueCablerack, string valueTube) 
        {
            PipeLead = StringConvert.ToEnum<DuctLeadType>(valuePipe);
            DuctLead = StringConvert.ToEnum<DuctLeadType>(valueDuct);
            SpiralLead = StringConvert.ToEnum<DuctLeadType>(valueSpiral);
            CablerackLead = StringConvert.ToEnum<DuctLeadType>(valueCablerack);
            TubeLead = StringConvert.ToEnum<DuctLeadType>(valueTube);
			GC.KeepAlive(this);
		}
        
        protected void OnArrowSizeDropClosed(object sender, System.EventArgs e)
		{
			TextCreatePanelArrowDropDown arrowDropDown = this.dlg;
			if (arrowDropDown != null)
			{
				this.ArrowLength = arrowDropDown.ArrowLength;
				this.ArrowDiameter = this.dlg.ArrowDiameter;
				this.ArrowWidth = this.dlg.ArrowWidth;
			}
			this.dlg = null;
		}

        public event System.EventHandler DropDownClosed 
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                dropDownClosedHandler = (System.EventHandler)Delegate.Combine(dropDownClosedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                dropDownClosedHandler = (System.EventHandler)Delegate.Remove(dropDownClosedHandler, value);
                GC.KeepAlive(this);
            }
        }

        private System.EventHandler dropDownClosedHandler;

        [SpecialName]
        protected void raise_DropDownClosed(object value0, System.EventArgs value1)
        {
            EventHandler handler = dropDownClosedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        public event System.EventHandler LeadLineTypeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                leadLineTypeChangedHandler = (System.EventHandler)Delegate.Combine(leadLineTypeChangedHandler, value);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                leadLineTypeChangedHandler = (System.EventHandler)Delegate.Remove(leadLineTypeChangedHandler, value);
                GC.KeepAlive(this);
            }
        }

        private System.EventHandler leadLineTypeChangedHandler;

        [SpecialName]
        protected void raise_LeadLineTypeChanged(object value0, System.EventArgs value1)
        {
            EventHandler handler = leadLineTypeChangedHandler;
            if (handler != null)
            {
                handler(value0, value1);
            }
        }

        #endregion Methods
        #region Properties
        public int RadioTypeIndex
		{
			get
			{
				if (buttonModeLeadline1.Checked)
				{
					GC.KeepAlive(this);
					return 0;
				}
				if (buttonModeLeadline2.Checked)
				{
					GC.KeepAlive(this);
					return 1;
				}
				if (buttonModeCenter.Checked)
				{
					GC.KeepAlive(this);
					return 2;
				}
				if (buttonModeRoute.Checked)
				{
					GC.KeepAlive(this);
					return 3;
				}
				GC.KeepAlive(this);
				return 4;
			}
			set
			{
				buttonModeLeadline1.Checked = false;
				buttonModeLeadline2.Checked = false;
				buttonModeCenter.Checked = false;
				buttonModeRoute.Checked = false;
				buttonModeFree.Checked = false;
				switch (value)
				{
				case 0:
					buttonModeLeadline1.Checked = true;
					break;
				case 1:
					buttonModeLeadline2.Checked = true;
					break;
				case 2:
					buttonModeCenter.Checked = true;
					break;
				case 3:
					buttonModeRoute.Checked = true;
					break;
				default:
					buttonModeFree.Checked = true;
					break;
				}
				GC.KeepAlive(this);
			}
		}

		public EdgeMark.Type ArrowType
		{
			get
			{
				EdgeMark.Type enum2 = StringConvert.ToEnum<EdgeMark.Type>(this.comboBoxEdgeMark.SelectedEdgeMarkName);
				GC.KeepAlive(this);
				return enum2;
			}
			set
			{
				this.comboBoxEdgeMark.SelectedEdgeMarkName = value.ToString();
				GC.KeepAlive(this);
			}
		}

		public double ArrowLength
		{
			get
			{
				return this.arrowLength;
			}
			set
			{
				this.arrowLength = value;
			}
		}

		public double ArrowWidth
		{
			get
			{
				return this.arrowWidth;
			}
			set
			{
				this.arrowWidth = value;
			}
		}

		public double ArrowDiameter
		{
			get
			{
				return this.arrowDiameter;
			}
			set
			{
				this.arrowDiameter = value;
			}
		}

		public double Angle
		{
			get
			{
				double value = this.comboBoxAngle.ValueDouble;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.comboBoxAngle.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public DuctLeadType PipeLead
		{
			get
			{
				return this.pipeLead;
			}
			set
			{
				this.pipeLead = value;
			}
		}

		public DuctLeadType DuctLead
		{
			get
			{
				return this.ductLead;
			}
			set
			{
				this.ductLead = value;
			}
		}

		public DuctLeadType SpiralLead
		{
			get
			{
				return this.spiralLead;
			}
			set
			{
				this.spiralLead = value;
			}
		}

		public DuctLeadType CablerackLead
		{
			get
			{
				return this.cablerackLead;
			}
			set
			{
				this.cablerackLead = value;
			}
		}

		public DuctLeadType TubeLead
		{
			get
			{
				return this.tubeLead;
			}
			set
			{
				this.tubeLead = value;
			}
		}

		public DecorationType Decoration
		{
			get
			{
                if (this.formatType != "CellNumber")
				{
					string cName = "TextDecoration";
					ValueList valueList = Application.ValueLists[cName];
                    if (valueList != null)
                    {
                        DecorationType value = StringConvert.ToEnum<DecorationType>(valueList.get_ValueOfIndex(comboBoxDecoration.SelectedIndex));
                        GC.KeepAlive(this);
                        return value;
                    }
				}
				GC.KeepAlive(this);
				return DecorationType.None;
			}
			set
			{
				string cName = "TextDecoration";
				ValueList valueList = Application.ValueLists[cName];
				if (valueList != null)
				{
					comboBoxDecoration.SelectedIndex = valueList.get_IndexOfValue(value.ToString());
				}
				GC.KeepAlive(this);
			}
		}

		public DecorationType DecorationOfFree
		{
			get
			{
				return this.decorationOfFree;
			}
			set
			{
				this.decorationOfFree = value;
			}
		}

		public DecorationType DecorationOfLeadLine
		{
			get
			{
				return this.decorationOfLeadLine;
			}
			set
			{
				this.decorationOfLeadLine = value;
			}
		}

		public double DecorationSize
		{
			get
			{
				double value = this.textBoxWithHeadlineDecorationSize.ValueDouble;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
				this.textBoxWithHeadlineDecorationSize.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		public bool MultiSelect
		{
			get
			{
                if (IsNumberTypeRouteText(this.formatType))
				{
					GC.KeepAlive(this);
					return false;
				}
				bool @checked = this.checkBoxMultiSelect.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			set
			{
				this.checkBoxMultiSelect.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool FixPos
		{
			get
			{
				bool @checked = this.checkBoxFixPos.Checked;
				GC.KeepAlive(this);
				return @checked;
			}
			set
			{
				this.checkBoxFixPos.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool Polyline
		{
			get
			{
                bool value = this.comboBoxLineType.Selected == 1;
				GC.KeepAlive(this);
				return value;
			}
			set
			{
                int lineTypeIndex = value ? 1 : 0;
                this.comboBoxLineType.Selected = lineTypeIndex;
				GC.KeepAlive(this);
			}
		}

		public bool AngleChanged
		{
			get
			{
                return firstAngle != Angle;
			}
		}

		public bool RadioTypeChanged
		{
			get
			{
                return firstRadioTypeIndex != RadioTypeIndex;
			}
		}

		public bool MultiSelectChanged
		{
			get
			{
                return firstMultiSelect != MultiSelect;
			}
		}

		public bool EnabledDecoration
		{
			get
			{
				bool enabled = this.groupBox3.Enabled;
				GC.KeepAlive(this);
				return enabled;
			}
			set
			{
				this.groupBox3.Enabled = value;
				GC.KeepAlive(this);
			}
		}
		#endregion
		#region Functions
		public void SetRadioTypeIndex(int index)
		{
            groupBox1.Enabled =  index <= 1;
            comboBoxAngle.Enabled =  ( index == 1 );
            if (index <= 1)
			{
                if (RadioTypeIndex <= 1)
				{
					RadioTypeIndex = index;
				}
				else
				{
                    DecorationOfFree =  Decoration;
					RadioTypeIndex = index;
					Decoration = DecorationOfLeadLine;
				}
			}
			else if (RadioTypeIndex <= 1)
			{
                DecorationOfLeadLine = Decoration;
				RadioTypeIndex = index;
				Decoration = DecorationOfFree;
			}
			else
			{
				RadioTypeIndex = index;
			}
		}

		public static bool IsNumberTypeRouteText(string formatType)
		{
			return formatType == "FabricateNumber" || formatType == "FabricateNumberDuct" || formatType == "FabricateNumberSpiralDuct" || formatType == "CellNumber";
		}

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            Application.FormManager.AddDropDown(this);
            if (RadioTypeIndex <= 1)
            {
                Decoration = DecorationOfLeadLine;
            }
            else
            {
                Decoration = DecorationOfFree;
            }
            groupBox1.Enabled = RadioTypeIndex <= 1;
            comboBoxAngle.Enabled = RadioTypeIndex == 1;

            if (formatType == "CellNumber")
            {
                Point pt = checkBoxFixPos.Location;
                pt.Y = groupBox1.Bottom + 5;
                checkBoxFixPos.Location = pt;
            }

            GC.KeepAlive(this);
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            Application.FormManager.Remove(this);
            raise_DropDownClosed(null, null);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Escape:
                case Keys.Return:
                    Close();
                    return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }
            base.Dispose(false);
        }
        #endregion Functions
    }
}
