/*
 * Edits and stores the initial settings of a route-information text and stand-pipe mark command as
 * a Windows Forms panel that implements ILocalSettingsPanel. ImportSettings reads every value from
 * data.DatabaseSettings, passing a default with each key, and ExportSettings writes the current
 * values back. Some properties read and write controls directly. Arrow dimensions, lead types and
 * mark options live in private fields that change only through import or through drop-downs opened
 * from three buttons, so they hold their type defaults until one of those sets them. Each
 * drop-down is seeded from the fields when it opens and reports back either when it closes or
 * through a callback.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ValleLia.Drawing;
using static ValleLia.Entities.Facility.RouteInfomationText;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using Rectangle = System.Drawing.Rectangle;
using LocalSettingsData = ValleLia.Application.LocalSettingsData;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Text settings are kept under keys starting CmdPanel.Facility.RouteInfomationTextCreatePanel
	/// and mark settings under CmdPanel.Facility.StandPipeMarkCreatePanel. The two sets share no
	/// key, so Angle (the text angle) and ArrowAngle (the mark angle) are stored separately.
	/// </summary>
	public class StandPipeMarkRouteInfomationTextDrawingInitialPanel : UserControl, ILocalSettingsPanel
	{
		private GroupBox groupBox2;
		private GroupBox groupBox1;
		private CheckBox checkBoxMultiSelect;
        private FlatButton buttonArrowSize;
        private FlatButton buttonDuctLead;
        private ValleLia.Forms.Controls.Label label2;
        private ValleLia.Forms.Controls.Label label3;
		private ValueBox valueBoxAngle;
		private ValueBox valueBoxDecorationOfLeadLine;
		private ValueBox valueBoxDecorationOfFree;
		private ValueBox valueBoxDecorationSize;
        private EdgeMarkComboBox comboBoxEdgeMark;
        private System.Windows.Forms.Label label1;
		private ValueBox valueBoxPosition;
		private ValueBox valueBoxPitch;
		private ValueBox valueBoxLength;
		private FlatButton buttonEtc;
        private ValleLia.Forms.Controls.Label label5;
        private ValleLia.Forms.Controls.Label label4;
        private System.Windows.Forms.Label label6;
        private System.ComponentModel.Container components;
		private ILocalSettingsDialog parentDialog;
		/// <summary>
		/// Lead types for the five route kinds. ImportSettings loads them, OnDuctLeadDropChanged
		/// replaces all five together, and ExportSettings saves them as enum names.
		/// </summary>
		private DuctLeadType pipeLead;
		private DuctLeadType ductLead;
		private DuctLeadType spiralLead;
		private DuctLeadType cablerackLead;
		private DuctLeadType tubeLead;
        /// <summary>
        /// Holds the arrow-size drop-down while it is open. buttonArrowSize_Click sets it and
        /// OnArrowSizeDropClosed clears it, copying values back only while it is non-null.
        /// </summary>
        private TextCreatePanelArrowDropDown dlg;
		/// <summary>
		/// Edge-mark dimensions are edited only through the arrow-size drop-down, never through a
		/// control on this panel.
		/// </summary>
		private double arrowWidth;
		private double arrowLength;
		private double arrowDiameter;
		/// <summary>
		/// Holds the mark-options drop-down while it is open; it is set and cleared the same way as
		/// dlg.
		/// </summary>
		private StandPipeMarkCreatePanelDropDown markSizeDropDown;
		/// <summary>
		/// Mark options edited through the drop-down behind buttonEtc and saved under the
		/// StandPipeMarkCreatePanel keys.
		/// </summary>
		private int arrowShapeFlag;
		private double arrowAngle;
		private double arrowSize;
		private bool doInsertSymbol;
		private double symbolDistance;
		private bool fitSpearColor;

		/// <summary>
		/// Builds the controls, then fills both decoration boxes from the TextDecoration value list
		/// in that list's order, so a box index equals the list index that the decoration
		/// properties translate. If the list is missing, the boxes stay empty and those properties
		/// fall back to None. Any exception disposes the partly built control before it is
		/// rethrown.
		/// </summary>
		public StandPipeMarkRouteInfomationTextDrawingInitialPanel()
		{
			try
			{
				this.InitializeComponent();
				ValueList valueList;
				string str2;
				string str1;
				string str3 = "TextDecoration";
				valueList = Application.ValueLists[str3];
				if (valueList != null)
				{
					this.valueBoxDecorationOfLeadLine.Items.AddRange((ICollection)valueList.GetNameArray());
					this.valueBoxDecorationOfFree.Items.AddRange((ICollection)valueList.GetNameArray());
				}
				// Preset choices for the angle box; 90 also matches the Angle default in
				// ImportSettings.
				str1 = "45";
				this.valueBoxAngle.Items.Add((object)str1);
				str2 = "60";
				this.valueBoxAngle.Items.Add((object)str2);
				str2 = "90";
				this.valueBoxAngle.Items.Add((object)str2);
				// Starts with no edge mark selected; ImportSettings later selects one through
				// ArrowTypeIndex.
				this.comboBoxEdgeMark.SelectedEdgeMarkName = "";
				// Keeps this instance reachable until this point; the same call closes most
				// members below.
				GC.KeepAlive(this);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		private void ReleaseComponents()
		{
			// Disposes the component container when one exists and skips it when it is null.
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				((IDisposable)container).Dispose();
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseComponents();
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

        /// <summary>
        /// Creates and lays out the controls. groupBox2 holds position, pitch, length and
        /// buttonEtc, and groupBox1 holds the text settings. Text, sizes and places come from the
        /// resource file, and layout stays suspended until all children are added. It wires the
        /// ButtonClick events of the three buttons and the SelectedIndexChanged events of both
        /// decoration boxes. valueBoxPosition gets its two items from resources and starts at index
        /// 0, which IsMarkPositionLeft reads as left.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandPipeMarkRouteInfomationTextDrawingInitialPanel));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.valueBoxPosition = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxPitch = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxLength = new ValleLia.Forms.Controls.ValueBox();
            this.buttonEtc = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxDecorationSize = new ValleLia.Forms.Controls.ValueBox();
            this.label3 = new ValleLia.Forms.Controls.Label();
            this.label2 = new ValleLia.Forms.Controls.Label();
            this.valueBoxDecorationOfLeadLine = new ValleLia.Forms.Controls.ValueBox();
            this.valueBoxDecorationOfFree = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new ValleLia.Forms.Controls.Label();
            this.label4 = new ValleLia.Forms.Controls.Label();
            this.comboBoxEdgeMark = new ValleLia.Forms.Controls.EdgeMarkComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxMultiSelect = new System.Windows.Forms.CheckBox();
            this.buttonArrowSize = new ValleLia.Forms.Controls.FlatButton();
            this.buttonDuctLead = new ValleLia.Forms.Controls.FlatButton();
            this.valueBoxAngle = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.valueBoxPosition);
            this.groupBox2.Controls.Add(this.valueBoxPitch);
            this.groupBox2.Controls.Add(this.valueBoxLength);
            this.groupBox2.Controls.Add(this.buttonEtc);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // valueBoxPosition
            // 
            this.valueBoxPosition.Items.Add(resources.GetString("valueBoxPosition.Items"));
            this.valueBoxPosition.Items.Add(resources.GetString("valueBoxPosition.Items1"));
            resources.ApplyResources(this.valueBoxPosition, "valueBoxPosition");
            this.valueBoxPosition.Name = "valueBoxPosition";
            this.valueBoxPosition.SelectedIndex = 0;
            this.valueBoxPosition.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownList;
            // 
            // valueBoxPitch
            // 
            resources.ApplyResources(this.valueBoxPitch, "valueBoxPitch");
            this.valueBoxPitch.Name = "valueBoxPitch";
            this.valueBoxPitch.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // valueBoxLength
            // 
            resources.ApplyResources(this.valueBoxLength, "valueBoxLength");
            this.valueBoxLength.Name = "valueBoxLength";
            this.valueBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // buttonEtc
            // 
            resources.ApplyResources(this.buttonEtc, "buttonEtc");
            this.buttonEtc.DropDownButton = true;
            this.buttonEtc.FlatStyle = false;
            this.buttonEtc.Name = "buttonEtc";
            this.buttonEtc.ButtonClick += new System.EventHandler(this.buttonEtc_Click);
            // 
            // valueBoxDecorationSize
            // 
            resources.ApplyResources(this.valueBoxDecorationSize, "valueBoxDecorationSize");
            this.valueBoxDecorationSize.Name = "valueBoxDecorationSize";
            this.valueBoxDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // valueBoxDecorationOfLeadLine
            // 
            resources.ApplyResources(this.valueBoxDecorationOfLeadLine, "valueBoxDecorationOfLeadLine");
            this.valueBoxDecorationOfLeadLine.Name = "valueBoxDecorationOfLeadLine";
            this.valueBoxDecorationOfLeadLine.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownList;
            this.valueBoxDecorationOfLeadLine.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxDecorationOfLeadLine.SelectedIndexChanged += new System.EventHandler(this.valueBoxDecorationOfLeadLine_SelectedIndexChanged);
            // 
            // valueBoxDecorationOfFree
            // 
            resources.ApplyResources(this.valueBoxDecorationOfFree, "valueBoxDecorationOfFree");
            this.valueBoxDecorationOfFree.Name = "valueBoxDecorationOfFree";
            this.valueBoxDecorationOfFree.Style = ValleLia.Forms.Controls.ValueBoxStyle.UpDownList;
            this.valueBoxDecorationOfFree.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            this.valueBoxDecorationOfFree.SelectedIndexChanged += new System.EventHandler(this.valueBoxDecorationOfFree_SelectedIndexChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.valueBoxDecorationSize);
            this.groupBox1.Controls.Add(this.comboBoxEdgeMark);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.checkBoxMultiSelect);
            this.groupBox1.Controls.Add(this.valueBoxDecorationOfLeadLine);
            this.groupBox1.Controls.Add(this.valueBoxDecorationOfFree);
            this.groupBox1.Controls.Add(this.buttonArrowSize);
            this.groupBox1.Controls.Add(this.buttonDuctLead);
            this.groupBox1.Controls.Add(this.valueBoxAngle);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label6
            // 
            this.label6.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // comboBoxEdgeMark
            // 
            this.comboBoxEdgeMark.BoxOnly = true;
            resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
            this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // checkBoxMultiSelect
            // 
            resources.ApplyResources(this.checkBoxMultiSelect, "checkBoxMultiSelect");
            this.checkBoxMultiSelect.Name = "checkBoxMultiSelect";
            this.checkBoxMultiSelect.UseVisualStyleBackColor = true;
            // 
            // buttonArrowSize
            // 
            resources.ApplyResources(this.buttonArrowSize, "buttonArrowSize");
            this.buttonArrowSize.DropDownButton = true;
            this.buttonArrowSize.Name = "buttonArrowSize";
            this.buttonArrowSize.ButtonClick += new System.EventHandler(this.buttonArrowSize_Click);
            // 
            // buttonDuctLead
            // 
            resources.ApplyResources(this.buttonDuctLead, "buttonDuctLead");
            this.buttonDuctLead.DropDownButton = true;
            this.buttonDuctLead.Name = "buttonDuctLead";
            this.buttonDuctLead.ButtonClick += new System.EventHandler(this.buttonDuctLead_Click);
            // 
            // valueBoxAngle
            // 
            resources.ApplyResources(this.valueBoxAngle, "valueBoxAngle");
            this.valueBoxAngle.Name = "valueBoxAngle";
            this.valueBoxAngle.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
            this.valueBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // StandPipeMarkRouteInfomationTextDrawingInitialPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "StandPipeMarkRouteInfomationTextDrawingInitialPanel";
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Opens the lead-type drop-down under buttonDuctLead and passes it the five current lead
        /// types as enum names, in the order pipe, duct, spiral, cablerack, tube. The drop-down is
        /// held only in a local, so results come back solely through the OnDuctLeadDropChanged
        /// callback given to SetCellData.
        /// </summary>
        protected void DuctLeadDropDown()
		{
            RouteInfomationTextCreateDuctLeadDropDown ductLeadDropDown; 
            string string1;
			int pipeLeadValue;
			int ductLeadValue;
			int spiralLeadValue;
			int cablerackLeadValue;
			int tubeLeadValue;
			// The anchor is the button's client area made one pixel narrower and one pixel
			// shorter; an 80x24 button gives 79x23. It is converted to screen coordinates below.
			Rectangle rectangle1 = this.buttonDuctLead.ClientRectangle;
			rectangle1.Width = rectangle1.Width - 1;
			rectangle1.Height = rectangle1.Height - 1;
			ductLeadDropDown = new RouteInfomationTextCreateDuctLeadDropDown();
			Rectangle rectangle2 = this.buttonDuctLead.RectangleToScreen(rectangle1);
			// Each value goes to int and back to DuctLeadType before ToString. The drop-down
			// therefore gets the enum name, or the number for a value that has no name.
			tubeLeadValue = (int)this.TubeLead;
			cablerackLeadValue = (int)this.CablerackLead;
			spiralLeadValue = (int)this.SpiralLead;
			ductLeadValue = (int)this.DuctLead;
			pipeLeadValue = (int)this.PipeLead;
			string1 = "Pipe";
			ductLeadDropDown.SetCellData(rectangle2, string1, ((DuctLeadType)pipeLeadValue).ToString(), ((DuctLeadType)ductLeadValue).ToString(), ((DuctLeadType)spiralLeadValue).ToString(), ((DuctLeadType)cablerackLeadValue).ToString(), ((DuctLeadType)tubeLeadValue).ToString(), new RouteInfomationTextCreateDuctLeadDropDown.EventHandler(this.OnDuctLeadDropChanged));
			ductLeadDropDown.Show(this);
		}

		/// <summary>
		/// Callback from the lead drop-down. Its five strings arrive in the order SetCellData sent
		/// them and are parsed back to DuctLeadType by name.
		/// </summary>
		protected void OnDuctLeadDropChanged(string valuePipe, string valueDuct, string valueSpiral, string valueCablerack, string valueTube)
		{
			this.PipeLead = StringConvert.ToEnum<DuctLeadType>(valuePipe);
			this.DuctLead = StringConvert.ToEnum<DuctLeadType>(valueDuct);
			this.SpiralLead = StringConvert.ToEnum<DuctLeadType>(valueSpiral);
			this.CablerackLead = StringConvert.ToEnum<DuctLeadType>(valueCablerack);
			this.TubeLead = StringConvert.ToEnum<DuctLeadType>(valueTube);
			GC.KeepAlive(this);
		}

        /// <summary>
        /// Copies length, diameter and width from the closing arrow drop-down into the fields.
        /// ArrowType is passed in when the drop-down opens but is not read back, so the edge mark
        /// stays as selected in comboBoxEdgeMark. Clearing dlg afterwards lets the next click
        /// create a fresh drop-down.
        /// </summary>
        protected void OnArrowSizeDropClosed(object sender, EventArgs e)
		{
            TextCreatePanelArrowDropDown textCreatePanelArrowDropDown = this.dlg;
			if (textCreatePanelArrowDropDown != null)
			{
				this.ArrowLength = textCreatePanelArrowDropDown.ArrowLength;
				this.ArrowDiameter = this.dlg.ArrowDiameter;
				this.ArrowWidth = this.dlg.ArrowWidth;
			}
            this.dlg = null;
		}

		/// <summary>
		/// The arrow type is stored in the combo box as an edge-mark name. The getter parses that
		/// name into EdgeMark.Type, and the setter writes the enum's ToString.
		/// </summary>
		public EdgeMark.Type ArrowType
		{
			get
			{
				EdgeMark.Type type1;
				type1 = StringConvert.ToEnum<EdgeMark.Type>(this.comboBoxEdgeMark.SelectedEdgeMarkName);
				GC.KeepAlive((object)this);
				return type1;
			}
			set
			{
				this.comboBoxEdgeMark.SelectedEdgeMarkName = ((EdgeMark.Type)value).ToString();
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// Integer form of ArrowType used for the StartEdgeMark setting. Both directions pass
		/// through short, so an int outside that range wraps: 65546 becomes 10 before the cast to
		/// EdgeMark.Type. The import default 10 selects the edge mark whose underlying value is 10.
		/// </summary>
		public int ArrowTypeIndex
		{
			get
			{
				return (short)this.ArrowType;
			}
			set
			{
				this.ArrowType = (EdgeMark.Type)(short)value;
			}
		}

		/// <summary>
		/// Plain field wrapper, like ArrowWidth and ArrowDiameter. ImportSettings sets it (default
		/// 3) and the arrow drop-down sets it when it closes.
		/// </summary>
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

		/// <summary>
		/// Reads and writes the angle box's ValueDouble directly, so no separate copy is kept in a
		/// field.
		/// </summary>
		public double Angle
		{
			get
			{
				double doubleMilliArc;
				doubleMilliArc = this.valueBoxAngle.ValueDouble;
				GC.KeepAlive((object)this);
				return doubleMilliArc;
			}
			set
			{
				this.valueBoxAngle.ValueDouble = value;
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// The five lead properties are plain field wrappers. Only ImportSettings and the lead
		/// drop-down callback assign them.
		/// </summary>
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

		/// <summary>
		/// Translates between the box index and the enum through the TextDecoration value list. The
		/// getter takes the list value at the selected index and parses it as DecorationType. The
		/// setter looks up the index of the enum's name. Without the list, the getter returns None
		/// and the setter leaves the box unchanged.
		/// </summary>
		public DecorationType DecorationOfLeadLine
		{
			get
			{
				ValueList valueList;
				string str1;
				str1 = "TextDecoration";
				valueList = Application.ValueLists[str1];
				if (valueList != null)
				{
					DecorationType decorationType;
					decorationType = StringConvert.ToEnum<DecorationType>(valueList.get_ValueOfIndex(this.valueBoxDecorationOfLeadLine.SelectedIndex));
					GC.KeepAlive((object)this);
					return decorationType;
				}
				else
				{
					DecorationType decorationType;
					decorationType = DecorationType.None;
					GC.KeepAlive((object)this);
					return decorationType;
				}
			}
			set
			{
				ValueList valueList;
				string str1;
				str1 = "TextDecoration";
				valueList = Application.ValueLists[str1];
				if (valueList != null)
				{
					this.valueBoxDecorationOfLeadLine.SelectedIndex = valueList.get_IndexOfValue(((DecorationType)value).ToString());
				}
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// Uses the same index-to-value translation as DecorationOfLeadLine, applied to the
		/// free-text decoration box.
		/// </summary>
		public DecorationType DecorationOfFree
		{
			get
			{
				ValueList valueList;
				string str1;
				str1 = "TextDecoration";
				valueList = Application.ValueLists[str1];
				if (valueList != null)
				{
					DecorationType decorationType;
					decorationType = StringConvert.ToEnum<DecorationType>(valueList.get_ValueOfIndex(this.valueBoxDecorationOfFree.SelectedIndex));
					GC.KeepAlive((object)this);
					return decorationType;
				}
				else
				{
					DecorationType decorationType;
					decorationType = DecorationType.None;
					GC.KeepAlive((object)this);
					return decorationType;
				}
			}
			set
			{
				ValueList valueList;
				string str1;
				str1 = "TextDecoration";
				valueList = Application.ValueLists[str1];
				if (valueList != null)
				{
					this.valueBoxDecorationOfFree.SelectedIndex = valueList.get_IndexOfValue(((DecorationType)value).ToString());
				}
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// The decoration handlers enable or disable this box, but the property reads and writes
		/// the value whatever the enabled state.
		/// </summary>
		public double DecorationSize
		{
			get
			{
				double doubleMilliMeter;
				doubleMilliMeter = this.valueBoxDecorationSize.ValueDouble;
				GC.KeepAlive((object)this);
				return doubleMilliMeter;
			}
			set
			{
				this.valueBoxDecorationSize.ValueDouble = value;
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// The MarshalAs U1 attributes fix the bool at one byte for marshalling; managed callers
		/// see an ordinary bool.
		/// </summary>
		public bool MultiSelect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool multiSelect;
				multiSelect = this.checkBoxMultiSelect.Checked;
				GC.KeepAlive((object)this);
				return multiSelect;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.checkBoxMultiSelect.Checked = value;
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// Length and Pitch come straight from their value boxes and are stored under the
		/// StandPipeMarkCreatePanel keys.
		/// </summary>
		public double Length
		{
			get
			{
				double doubleMilliMeter;
				doubleMilliMeter = this.valueBoxLength.ValueDouble;
				GC.KeepAlive((object)this);
				return doubleMilliMeter;
			}
			set
			{
				this.valueBoxLength.ValueDouble = value;
				GC.KeepAlive((object)this);
			}
		}

		public double Pitch
		{
			get
			{
				double doubleMilliMeter;
				doubleMilliMeter = this.valueBoxPitch.ValueDouble;
				GC.KeepAlive((object)this);
				return doubleMilliMeter;
			}
			set
			{
				this.valueBoxPitch.ValueDouble = value;
				GC.KeepAlive((object)this);
			}
		}

		/// <summary>
		/// The mark options below are field wrappers filled by ImportSettings and by the
		/// mark-options drop-down.
		/// </summary>
		public int ArrowShapeFlag
		{
			get
			{
				return this.arrowShapeFlag;
			}
			set
			{
				this.arrowShapeFlag = value;
			}
		}

		/// <summary>
		/// Mark angle, saved under StandPipeMarkCreatePanel.Angle and kept apart from the text
		/// Angle property.
		/// </summary>
		public double ArrowAngle
		{
			get
			{
				return this.arrowAngle;
			}
			set
			{
				this.arrowAngle = value;
			}
		}

		public double ArrowSize
		{
			get
			{
				return this.arrowSize;
			}
			set
			{
				this.arrowSize = value;
			}
		}

		/// <summary>
		/// True only for index 0. Index 1, or -1 when nothing is selected, gives false. There is no
		/// setter, so ImportSettings assigns the index on the control itself.
		/// </summary>
		public bool IsMarkPositionLeft
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				bool isLeft;
				isLeft = this.valueBoxPosition.SelectedIndex == 0;
				GC.KeepAlive((object)this);
				return isLeft;
			}
		}

		public bool DoInsertSymbol
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.doInsertSymbol;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.doInsertSymbol = value;
			}
		}

		public double SymbolDistance
		{
			get
			{
				return this.symbolDistance;
			}
			set
			{
				this.symbolDistance = value;
			}
		}

		public bool FitSpearColor
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.fitSpearColor;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.fitSpearColor = value;
			}
		}

		/// <summary>
		/// Creates a new arrow drop-down on each click. GetDropDownBounds places it from the
		/// button's screen rectangle, shrunk by one pixel as in DuctLeadDropDown, and from the
		/// drop-down's own size. The closed handler is attached before Show so the edited values
		/// reach OnArrowSizeDropClosed.
		/// </summary>
		private void buttonArrowSize_Click(object sender, EventArgs e)
		{
			System.Drawing.Rectangle rectangle1;
			Rectangle rectangle2 = this.buttonArrowSize.ClientRectangle;
			rectangle2.Width = rectangle2.Width - 1;
			rectangle2.Height = rectangle2.Height - 1;
			this.dlg = new TextCreatePanelArrowDropDown();
            this.dlg.DropDownClosed += new EventHandler(this.OnArrowSizeDropClosed);
			Size size1 = this.dlg.Size;
			Rectangle rectangle = this.buttonArrowSize.RectangleToScreen(rectangle2);
			rectangle1 = ValleLia.Forms.ControlPaint.GetDropDownBounds(rectangle, size1);
			this.dlg.Bounds = rectangle1;
			// Seeds the drop-down with the current values so it opens showing them.
			this.dlg.ArrowWidth = this.ArrowWidth;
			this.dlg.ArrowLength = this.ArrowLength;
			this.dlg.ArrowDiameter = this.ArrowDiameter;
			this.dlg.ArrowType = this.ArrowType;
			this.dlg.Show((IWin32Window)this);
		}

		private void buttonDuctLead_Click(object sender, EventArgs e)
		{
			this.DuctLeadDropDown();
		}

		private void valueBoxDecorationOfLeadLine_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool sizeEnabled;
			DecorationType decorationType2;
			decorationType2 = this.DecorationOfLeadLine;
			if ((int)decorationType2 != 8)
			{
				decorationType2 = this.DecorationOfFree;
				sizeEnabled = (int)decorationType2 == 8;
			}
			else
			{
				sizeEnabled = true;
			}
			this.valueBoxDecorationSize.Enabled = sizeEnabled;
			GC.KeepAlive((object)this);
		}

		/// <summary>
		/// Applies the same test as the lead-line handler so the two boxes always give the same
		/// result.
		/// </summary>
		private void valueBoxDecorationOfFree_SelectedIndexChanged(object sender, EventArgs e)
		{
			DecorationType decorationType2;
			bool sizeEnabled;
			decorationType2 = this.DecorationOfLeadLine;
			if ((int)decorationType2 != 8)
			{
				decorationType2 = this.DecorationOfFree;
				sizeEnabled = (int)decorationType2 == 8;
			}
			else
			{
				sizeEnabled = true;
			}
			this.valueBoxDecorationSize.Enabled = sizeEnabled;
			GC.KeepAlive((object)this);
		}

		/// <summary>
		/// Opens the mark-options drop-down below buttonEtc. buttonEtc.Bounds is in groupBox2
		/// coordinates, so groupBox2.RectangleToScreen converts it; unlike the arrow button, there
		/// is no one-pixel shrink. The six mark options are copied in before Show.
		/// </summary>
		private void buttonEtc_Click(object sender, EventArgs e)
		{
			Rectangle rectangle2, rectangle4;
			Size size3;
			Rectangle rectangle3;
			this.markSizeDropDown = new StandPipeMarkCreatePanelDropDown(true);
			this.markSizeDropDown.DropDownClosed += new EventHandler(this.OnMarkSizeDropDownClosed);
			size3 = this.markSizeDropDown.Size;
			rectangle3 = this.buttonEtc.Bounds;
			rectangle2 = this.groupBox2.RectangleToScreen(rectangle3);
			rectangle4 = ValleLia.Forms.ControlPaint.GetDropDownBounds(rectangle2, size3);
			this.markSizeDropDown.Bounds = rectangle4;
			this.markSizeDropDown.Angle = this.ArrowAngle;
			this.markSizeDropDown.ArrowSize = this.ArrowSize;
			this.markSizeDropDown.ArrowShapeFlag = this.ArrowShapeFlag;
			this.markSizeDropDown.DoInsertSymbol = this.DoInsertSymbol;
			this.markSizeDropDown.SymbolDistance = this.SymbolDistance;
			this.markSizeDropDown.FitSpearColor = this.FitSpearColor;
			this.markSizeDropDown.Show(this);
		}

		/// <summary>
		/// Copies the six mark options back and clears the field; when the field is already null
		/// nothing is copied.
		/// </summary>
		private void OnMarkSizeDropDownClosed(object sender, EventArgs e)
		{
			StandPipeMarkCreatePanelDropDown markSizeDropDown = this.markSizeDropDown;
			if (markSizeDropDown != null)
			{
				this.ArrowAngle = markSizeDropDown.Angle;
				this.ArrowSize = this.markSizeDropDown.ArrowSize;
				this.ArrowShapeFlag = this.markSizeDropDown.ArrowShapeFlag;
				this.DoInsertSymbol = this.markSizeDropDown.DoInsertSymbol;
				this.SymbolDistance = this.markSizeDropDown.SymbolDistance;
				this.FitSpearColor = this.markSizeDropDown.FitSpearColor;
			}
			this.markSizeDropDown = (StandPipeMarkCreatePanelDropDown)null;
		}

		/// <summary>
		/// Loads every setting into the controls and fields, passing a default with each key. Text
		/// keys are the prefix plus a dot-led suffix, so str1 + ".Angle" gives the same key that
		/// ExportSettings builds from its dot-ended prefix + "Angle". Only these top-level keys are
		/// read; the per-kind copies that ExportSettings writes are not.
		/// </summary>
		public virtual void ImportSettings(LocalSettingsData data)
		{
			string str1;
			SettingsProvider settingsProvider1, settingsProvider2, settingsProvider3, settingsProvider4, settingsProvider5, settingsProvider6, settingsProvider7, settingsProvider8, settingsProvider9, settingsProvider10, settingsProvider11, settingsProvider12, settingsProvider13, settingsProvider14;
			str1 = "CmdPanel.Facility.RouteInfomationTextCreatePanel";
			settingsProvider1 = data.DatabaseSettings;
			this.Angle = settingsProvider1.GetDouble(str1 + ".Angle", 90);
			settingsProvider2 = data.DatabaseSettings;
			// The decoration setters translate through the TextDecoration list, so when that list
			// is missing these two reads leave the boxes unchanged.
			this.DecorationOfLeadLine = settingsProvider2.GetEnum<DecorationType>(str1 + ".DecorationOfLeadLine", (DecorationType)1);
			settingsProvider3 = data.DatabaseSettings;
			this.DecorationOfFree = settingsProvider3.GetEnum<DecorationType>(str1 + ".DecorationOfFree", DecorationType.None);
			settingsProvider4 = data.DatabaseSettings;
			this.DecorationSize = settingsProvider4.GetDouble(str1 + ".DecorationSize", 10);
			settingsProvider5 = data.DatabaseSettings;
			this.MultiSelect = settingsProvider5.GetBoolean(str1 + ".MultiSelect", false);
			settingsProvider6 = data.DatabaseSettings;
			// Goes through ArrowTypeIndex, which selects the edge mark by name in the combo box.
			this.ArrowTypeIndex = settingsProvider6.GetInt32(str1 + ".StartEdgeMark", 10);
			settingsProvider7 = data.DatabaseSettings;
			this.ArrowWidth = settingsProvider7.GetDouble(str1 + ".EdgeMarkWidth", 2);
			settingsProvider8 = data.DatabaseSettings;
			this.ArrowLength = settingsProvider8.GetDouble(str1 + ".EdgeMarkLength", 3);
			settingsProvider9 = data.DatabaseSettings;
			this.ArrowDiameter = settingsProvider9.GetDouble(str1 + ".EdgeMarkDiameter", 1.5);
			settingsProvider10 = data.DatabaseSettings;
			// The defaults alternate: pipe, spiral and tube get (DuctLeadType)2, while duct and
			// cablerack get (DuctLeadType)0.
			this.PipeLead = settingsProvider10.GetEnum<DuctLeadType>(str1 + ".PipeLead", (DuctLeadType)2);
			settingsProvider11 = data.DatabaseSettings;
			this.DuctLead = settingsProvider11.GetEnum<DuctLeadType>(str1 + ".DuctLead", (DuctLeadType)0);
			settingsProvider12 = data.DatabaseSettings;
			this.SpiralLead = settingsProvider12.GetEnum<DuctLeadType>(str1 + ".SpiralLead", (DuctLeadType)2);
			settingsProvider13 = data.DatabaseSettings;
			this.CablerackLead = settingsProvider13.GetEnum<DuctLeadType>(str1 + ".CablerackLead", (DuctLeadType)0);
			settingsProvider14 = data.DatabaseSettings;
			this.TubeLead = settingsProvider14.GetEnum<DuctLeadType>(str1 + ".TubeLead", (DuctLeadType)2);
			// Mark settings use the StandPipeMarkCreatePanel keys. ArrowAngle reads that prefix's
			// Angle key, not the text Angle loaded above.
			this.Length = data.DatabaseSettings.GetDouble("CmdPanel.Facility.StandPipeMarkCreatePanel.Length", 60);
			this.Pitch = data.DatabaseSettings.GetDouble("CmdPanel.Facility.StandPipeMarkCreatePanel.Pitch", 10);
			this.ArrowAngle = data.DatabaseSettings.GetDouble("CmdPanel.Facility.StandPipeMarkCreatePanel.Angle", 15);
			this.ArrowSize = data.DatabaseSettings.GetDouble("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowSize", 3);
			this.ArrowShapeFlag = data.DatabaseSettings.GetInt32("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowShapeFlag", 0);
			// Assigned to the control directly because IsMarkPositionLeft has no setter; the
			// stored value is the raw index that ExportSettings writes.
			this.valueBoxPosition.SelectedIndex = data.DatabaseSettings.GetInt32("CmdPanel.Facility.StandPipeMarkCreatePanel.Position", 0);
			this.DoInsertSymbol = data.DatabaseSettings.GetBoolean("CmdPanel.Facility.StandPipeMarkCreatePanel.DoInsertSymbol", true);
			this.SymbolDistance = data.DatabaseSettings.GetDouble("CmdPanel.Facility.StandPipeMarkCreatePanel.SymbolDistance", 7);
			this.FitSpearColor = data.DatabaseSettings.GetBoolean("CmdPanel.Facility.StandPipeMarkCreatePanel.FitSpearColor", false);
			GC.KeepAlive((object)this);
		}

		/// <summary>
		/// Writes the current values back: 14 text settings at the top level, the same 14 again
		/// under each of 12 kind names, then 9 mark settings, 191 writes in all. Lead types are
		/// written as enum-name strings, which ImportSettings reads back with GetEnum.
		/// </summary>
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status) {
            string prefix = "CmdPanel.Facility.RouteInfomationTextCreatePanel.";
            data.DatabaseSettings.set_Double(prefix + "Angle", this.Angle);
            data.DatabaseSettings.SetValue<DecorationType>(prefix + "DecorationOfLeadLine", this.DecorationOfLeadLine);
            data.DatabaseSettings.SetValue<DecorationType>(prefix + "DecorationOfFree", this.DecorationOfFree);
            data.DatabaseSettings.set_Double(prefix + "DecorationSize", this.DecorationSize);
            data.DatabaseSettings.set_Boolean(prefix + "MultiSelect", this.MultiSelect);
            data.DatabaseSettings.set_Int32(prefix + "StartEdgeMark", this.ArrowTypeIndex);
            data.DatabaseSettings.set_Double(prefix + "EdgeMarkWidth", this.ArrowWidth);
            data.DatabaseSettings.set_Double(prefix + "EdgeMarkLength", this.ArrowLength);
            data.DatabaseSettings.set_Double(prefix + "EdgeMarkDiameter", this.ArrowDiameter);
            data.DatabaseSettings.set_String(prefix + "PipeLead", this.PipeLead.ToString());
            data.DatabaseSettings.set_String(prefix + "DuctLead", this.DuctLead.ToString());
            data.DatabaseSettings.set_String(prefix + "SpiralLead", this.SpiralLead.ToString());
            data.DatabaseSettings.set_String(prefix + "CablerackLead", this.CablerackLead.ToString());
            data.DatabaseSettings.set_String(prefix + "TubeLead", this.TubeLead.ToString());

            // Each name becomes a sub-prefix; Duct, for example, gives
            // CmdPanel.Facility.RouteInfomationTextCreatePanel.Duct.Angle. Every kind receives the
            // same values this panel holds.
            string[] kinds = new string[]
            {
                "Pipe",
                "Duct",
                "Electric",
                "WiringLength",
                "Machine",
                "Sleeve",
                "Architecture",
                "CellNumber",
                "SpaceAttribute",
                "FabricateNumber",
                "FabricateNumberDuct",
                "FabricateNumberSpiralDuct"
            };
            for (int index = 0; index < kinds.Length; index++)
            {
                string kindPrefix = prefix + kinds[index];
                data.DatabaseSettings.set_Double(kindPrefix + ".Angle", this.Angle);
                data.DatabaseSettings.SetValue<DecorationType>(kindPrefix + ".DecorationOfLeadLine", this.DecorationOfLeadLine);
                data.DatabaseSettings.SetValue<DecorationType>(kindPrefix + ".DecorationOfFree", this.DecorationOfFree);
                data.DatabaseSettings.set_Double(kindPrefix + ".DecorationSize", this.DecorationSize);
                data.DatabaseSettings.set_Boolean(kindPrefix + ".MultiSelect", this.MultiSelect);
                data.DatabaseSettings.set_Int32(kindPrefix + ".StartEdgeMark", this.ArrowTypeIndex);
                data.DatabaseSettings.set_Double(kindPrefix + ".EdgeMarkWidth", this.ArrowWidth);
                data.DatabaseSettings.set_Double(kindPrefix + ".EdgeMarkLength", this.ArrowLength);
                data.DatabaseSettings.set_Double(kindPrefix + ".EdgeMarkDiameter", this.ArrowDiameter);
                data.DatabaseSettings.set_String(kindPrefix + ".PipeLead", this.PipeLead.ToString());
                data.DatabaseSettings.set_String(kindPrefix + ".DuctLead", this.DuctLead.ToString());
                data.DatabaseSettings.set_String(kindPrefix + ".SpiralLead", this.SpiralLead.ToString());
                data.DatabaseSettings.set_String(kindPrefix + ".CablerackLead", this.CablerackLead.ToString());
                data.DatabaseSettings.set_String(kindPrefix + ".TubeLead", this.TubeLead.ToString());
            }

            // Mark settings go under the StandPipeMarkCreatePanel keys that ImportSettings reads,
            // including the raw position index.
            data.DatabaseSettings.set_Double("CmdPanel.Facility.StandPipeMarkCreatePanel.Length", this.Length);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.StandPipeMarkCreatePanel.Pitch", this.Pitch);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.StandPipeMarkCreatePanel.Angle", this.ArrowAngle);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowSize", this.ArrowSize);
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.StandPipeMarkCreatePanel.ArrowShapeFlag", this.ArrowShapeFlag);
            data.DatabaseSettings.set_Int32("CmdPanel.Facility.StandPipeMarkCreatePanel.Position", this.valueBoxPosition.SelectedIndex);
            data.DatabaseSettings.set_Boolean("CmdPanel.Facility.StandPipeMarkCreatePanel.DoInsertSymbol", this.DoInsertSymbol);
            data.DatabaseSettings.set_Double("CmdPanel.Facility.StandPipeMarkCreatePanel.SymbolDistance", this.SymbolDistance);
            data.DatabaseSettings.set_Boolean("CmdPanel.Facility.StandPipeMarkCreatePanel.FitSpearColor", this.FitSpearColor);
            GC.KeepAlive(this);
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
			this.parentDialog = dialog;
		}

		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)
		{
		}
	}
}
