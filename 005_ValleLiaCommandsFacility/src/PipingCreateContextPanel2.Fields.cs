/*
 * Declares the second context panel's controls, the setting panels it reads and writes, its state
 * flags and the fields behind its events, together with its constructor and teardown. The
 * constructor stores the seven panel references and fills the controls from them through the Setup
 * methods, then subscribes to two shared panels; eventStarted becomes true only after all of that.
 * DestroyFormContext removes those two subscriptions again. Each protected raise_ method invokes
 * one handler field, so subclasses such as the first context panel can fire the events.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	// The designer half of PipingCreateContextPanel2: the controls that InitializeComponent (in
	// PipingCreateContextPanel2.cs) builds, the setting panels the panel reads and writes, and the
	// state and event fields its other parts use.
	public partial class PipingCreateContextPanel2
	{
		/// <summary>Values of Alignment: 0 middle, 1 right, 2 left.</summary>
		public static class Align
		{
			/// <summary>
			/// Same numbering as the condition panel's Alignment property, so values pass between
			/// the two unchanged; the -1 it returns when nothing is checked has no constant here.
			/// </summary>
			public const int Middle = 0;

			public const int Right = 1;

			public const int Left = 2;
		}

		private ValleLia.Forms.Controls.FlatComboBox baseFloorComboBox;
		private ValleLia.Forms.Controls.HeightComboBox heightComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithUnit size1ComboBox;
		private System.Windows.Forms.Label size2Label;
		private ValleLia.Forms.Controls.ComboBoxWithUnit size2ComboBox;
		private System.Windows.Forms.Label size1Label;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.CheckBox reverseCheckBox;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label cardboardBoxHeightLabel;
		private System.Windows.Forms.Label cardboardBoxWidthLabel;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardBoxWidthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardBoxHeightTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardRectBranchLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardRectScurveLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardRectHopperLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline cardboardRectElbowCurvatureTextBox;
		private ValleLia.Forms.Controls.FlatButton flatButton2;
		private ValleLia.Forms.Controls.FlatButton flatButton1;
		private System.Windows.Forms.Label noPartsLabel;
		private ValleLia.Forms.Controls.WheelableListBox typeListBox;
		private System.Windows.Forms.Panel alignmentPanel;
		private System.Windows.Forms.RadioButton leftAlignmentRadioButton;
		private System.Windows.Forms.RadioButton rightAlignmentRadioButton;
		private System.Windows.Forms.RadioButton middleAlignmentRadioButton;
		private System.Windows.Forms.Panel canvasPanel;
		private ValleLia.Forms.Controls.TextBoxWithHeadline canvasLengthTextBoxWithHeadline;
		private System.Windows.Forms.CheckBox canvasCheckBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline elbowCurvatureTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline circleHopperLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline silentElbowCurvatureTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline scurve2LengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline circleElbowCurvatureTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline branch2LengthCXTextBox;
		private System.Windows.Forms.Panel hopperPanel;
		private System.Windows.Forms.RadioButton hopperLengthModeRadioButton;
		private ValleLia.Forms.Controls.TextBoxWithHeadline hopperLengthTextBox;
		private System.Windows.Forms.RadioButton hopperAngleModeRadioButton;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline hopperAngleComboBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline branch2LengthCYTextBox;
		private System.Windows.Forms.Panel bumpHopperPanel;
		private ValleLia.Forms.Controls.TextBoxWithHeadline bumpHopperLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline bumpHopperTumorTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline branch2LengthYTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline offsetLengthTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline scurveLengthTextBox;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.FlatButton vflatButton3;
		private ValleLia.Forms.Controls.FlatButton vflatButton2;
		private ValleLia.Forms.Controls.FlatButton vflatButton1;
		private ValleLia.Forms.Controls.HelpIcon helpIcon;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline slopeComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline bendComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline divisionComboBox;
		private System.Windows.Forms.Label layerLabel;
		private System.Windows.Forms.Label partsSubSetLabel;
		private ValleLia.Forms.Controls.ObjectTreeComboBox partsSubSetComboBox;
		/// <summary>
		/// The constructor subscribes the layer panel's MaskStateChanged to this combo, and
		/// DestroyFormContext unsubscribes it.
		/// </summary>
		private LayerComboBox layerComboBox;
		private ValleLia.Forms.Controls.FlatButton ductulatorButton;
		private ValleLia.Forms.Controls.FlatButton whChangeButton;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline intervalComboBox;
		private System.Windows.Forms.CheckBox checkBoxPurposeMark;
		private ValleLia.Forms.Controls.FlatButton flatButtonDown;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitPitch;
		private ValleLia.Forms.Controls.FlatButton flatButtonUpper;
		private ValleLia.Forms.Controls.FlatButton flatButtonDn;
		private System.Windows.Forms.CheckBox sizeCheckBox;
		private ValleLia.Forms.Controls.FlatButton flatButtonUp;
		private ValleLia.Forms.Controls.FlatButton flatButtonSameHeight;
		private ValleLia.Forms.Controls.ValueBox sizeBusductComboBox;
		private ValleLia.Forms.Controls.FlatButton whSelectButton;
		private System.Windows.Forms.Panel panel4;
		private ValleLia.Forms.Controls.TextBoxWithHeadline offSetHeightTextBoxWithHeadline;
		private ValleLia.Forms.Controls.HelpIcon helpIcon3;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FlatComboBox offSetHeightFlatComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxBaseFloorNameOnDesign;
		private ValleLia.Forms.Controls.FlatComboBox comboBoxKubun;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.CheckBox noConnectCheckBox;
		private ValleLia.Forms.Controls.HelpIcon helpIcon2;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private System.Windows.Forms.CheckBox routeBaseCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlanSubset;
		private System.Windows.Forms.Panel panel2;
		private ValleLia.Forms.Controls.FlatButton flatButtonElCalc;
		private System.Windows.Forms.CheckBox checkBoxT16;
		private ValleLia.Forms.Controls.ValueBox rackCoverTypeComboBox;
		private ValleLia.Forms.Controls.ValueBox wiringMaterialValueBox;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.CheckBox flowReverseCheckBox;
		private System.Windows.Forms.CheckBox insulationDisplayCheckBox;
		private ValleLia.Forms.Controls.ValueBox insulationThicknessValueBox;
		private ValleLia.Forms.Controls.ValueBox insulationTypeValueBox;
		private System.Windows.Forms.CheckBox insulationCheckBox;
		private System.Windows.Forms.CheckBox flowDisplayCheckBox;

		/// <summary>
		/// The setting panels passed to the constructor. This panel mirrors them and never disposes
		/// them; teardown only detaches its handlers from them.
		/// </summary>
		private PipingCreatePanel sizePanel;

		private PipingCreateSettingPanel heightPanel;

		private PipingCreateInsulationAndFlowPanel insulationAndFlowPanel;

		private LayerPanel layerPanel;

		private PipingCreateConditionPanel conditionPanel;

		private PipingCreateAngleSettingPanel angleSettingPanel;

		private PipingCreateUpDnPanel updnPanel;

		/// <summary>
		/// False while the constructor fills the controls, and set true only once every Setup call
		/// and subscription has completed.
		/// </summary>
		private bool eventStarted;

		/// <summary>
		/// Read once from the application in the constructor.
		/// </summary>
		private bool planMode;

		/// <summary>
		/// True only when the constructor receives true; the first context panel always passes
		/// false.
		/// </summary>
		private bool timing;

		/// <summary>
		/// Taken unchanged from the constructor argument; the first context panel passes its own
		/// pipeKind through.
		/// </summary>
		private int pipekind;

		private ParamTypeFlags paramType;

		private string backupSelectedType;

		private string verticalRouteShapeType;

		/// <summary>
		/// Each noEvent flag is set true around a change made in code so the matching handler
		/// ignores it; the constructor does this for the kubun selection.
		/// </summary>
		private bool noEventTypeSelected;

		private bool noEventLayerSelectedChanged;

		private bool noEventKubunSelectedChanged;

		private bool noEventSizeTextChanged;

		private bool noEventBaseFloorNameOnDesignSelectedChanged;

		#region Event

		/// <summary>
		/// One handler field per raise_ method below, and each method reads only its own field.
		/// </summary>
		private EventHandler wr;
		private EventHandler ws;
		private EventHandler wt;
		private EventHandler wu;
		private EventHandler wv;
		private EventHandler ww;
		private EventHandler wx;
		private EventHandler wy;
		private EventHandler wz;
		private EventHandler xa;
		private EventHandler xb;
		private EventHandler xc;
		private EventHandler xd;
		private EventHandler xe;
		private EventHandler xf;
		private EventHandler xg;
		private EventHandler xh;
		private EventHandler xi;

		/// <summary>
		/// The field is copied to a local before the null test, so a handler removed in between
		/// cannot be invoked as null. The sender is forwarded unchanged, so the caller decides
		/// whether listeners see a child control or the panel.
		/// </summary>
		protected void raise_TypeHilightChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wr;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_TypeSelectedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.ws;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_ReverseCheckedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wt;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_T16CheckedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wu;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_RackCoverTypeChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wv;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_NoConnectCheckedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.ww;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_SizeTextChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wx;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_BendTextChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wy;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_HeightTextChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.wz;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_PartsSubSetSelectedChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.xa;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_SettingChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.xb;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_SameHeightButtonClicked(object sender, EventArgs e)
		{
			EventHandler handler = this.xc;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_UpDownChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.xd;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_BaseFloorChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.xe;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_VerticalRouteButtonClicked(object sender, EventArgs e)
		{
			EventHandler handler = this.xf;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_IntervalButtonUpper(object sender, EventArgs e)
		{
			EventHandler handler = this.xg;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_IntervalButtonDown(object sender, EventArgs e)
		{
			EventHandler handler = this.xh;
			if (handler != null)
				handler(sender, e);
		}

		protected void raise_BusDuctWhSelectButtonClicked(object sender, EventArgs e)
		{
			EventHandler handler = this.xi;
			if (handler != null)
				handler(sender, e);
		}

		#endregion Event

		#region Init

		/// <summary>
		/// Builds the panel over the command's setting panels: each control is filled from the
		/// panel it mirrors, and the change handlers start passing values back only at the end.
		/// timing is true when only the start type change is active (clickMode 1).
		/// </summary>
		public PipingCreateContextPanel2(PipingCreatePanel panel, PipingCreateSettingPanel settingPanel, PipingCreateConditionPanel conditionPanel, PipingCreateUpDnPanel updnPanel, PipingCreateAngleSettingPanel angleSettingPanel, PipingCreateInsulationAndFlowPanel insulationAndFlowPanel, LayerPanel layerPanel, bool timing, int pipekind)
		{
			// If any step below throws, initialized stays false and the finally block disposes the
			// control before the exception propagates.
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// References are stored before the Setup calls, because those calls fill the
				// controls from these panels.
				this.sizePanel = panel;
				this.heightPanel = settingPanel;
				this.conditionPanel = conditionPanel;
				this.updnPanel = updnPanel;
				this.angleSettingPanel = angleSettingPanel;
				this.insulationAndFlowPanel = insulationAndFlowPanel;
				this.layerPanel = layerPanel;
				this.timing = timing;
				this.pipekind = pipekind;
				this.planMode = ValleLia.Application.PlanMode;
				this.eventStarted = false;

				// A missing LayerKubun list leaves the kubun combo without items.
				ValueList kubunList = ValleLia.Application.ValueLists["LayerKubun"];
				if (kubunList != null)
					this.comboBoxKubun.Items.AddRange(kubunList.GetNameArray());

				// These run while eventStarted is still false, so filling the controls happens
				// before the panel counts as fully built.
				this.SetupSettingValue();
				this.SetupSizeControls(true);
				this.SetupPartsSubSetComboBox();
				this.SetupHeightControls(true);
				this.SetupUpDnControls();
				this.SetupAngleComboBox();
				this.SetupInsulationAndFlowPanel();
				this.SetupAlignmentControls();
				this.SetupSettingControls();

				// Index 0 maps to LayerKubun true, as comboBoxKubun_SelectedChanged writes it back.
				this.noEventKubunSelectedChanged = true;
				// The flag is raised only for this one assignment so the kubun handler ignores it,
				// and it is cleared at once so later user choices are written back.
				this.comboBoxKubun.Selected = this.layerPanel.LayerKubun ? 0 : 1;
				this.noEventKubunSelectedChanged = false;
				// Subscribes MaskStateChanged once; DestroyFormContext takes it off again.
				this.SetupLayerControls(true);

				// The null test matches DestroyFormContext, which removes this same subscription.
				if (this.angleSettingPanel != null)
					this.angleSettingPanel.BendEnabledChanged += this.AngleSettingPanel_BendEnabledChanged;

				// Set after every Setup call and subscription, so it is true only on a fully built
				// panel.
				this.eventStarted = true;
				initialized = true;
			}
			finally
			{
				// Runs only when construction failed; the exception itself still reaches the
				// caller.
				if (!initialized)
					base.Dispose(true);
			}
		}

		#endregion Init

		/// <summary>
		/// Detaches this panel from the shared panels that outlive it, so they no longer call
		/// into a disposed panel.
		/// </summary>
		private void DestroyFormContext()
		{
			// Removes the same method the constructor added; removing a handler that was never
			// added leaves the event unchanged.
			if (this.angleSettingPanel != null)
				this.angleSettingPanel.BendEnabledChanged -= this.AngleSettingPanel_BendEnabledChanged;
			// SetupLayerControls(true) made this subscription, so both the layer panel and the
			// combo must exist to undo it.
			if (this.layerPanel != null && this.layerComboBox != null)
				this.layerComboBox.MaskStateChanged -= this.layerPanel.MaskStateChanged;
		}
	}
}
