/*
 * Declares the controls and editing state of a Windows Forms dialog for a parts item, and builds
 * it in the constructor. The constructor first creates the controls, then applies the default
 * font, fixes the border, sets icons on the property and load buttons, selects real size instead
 * of paper size, and shows an initial item image. If any of these steps throws, the finally block
 * disposes the form through the base class, and the exception still leaves the constructor.
 * ReleaseComponents disposes the component container when it is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Databases;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;

namespace ValleLia.Commands.Parts
{
	public partial class UserPartsCreateItemDialog : Form, IMoveFocusByEnterKey
	{
		private Button buttonCancel;
		private Button buttonOK;
		private Button buttonPropertyDelete;
		private Button buttonPropertyEdit;
		private Button buttonPropertyAdd;
		private ValleLia.Forms.Controls.FlatButton buttonTypeBackDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeBack;
		private ValleLia.Forms.Controls.FlatButton buttonTypeRight;
		private ValleLia.Forms.Controls.FlatButton buttonTypeLeft;
		private ValleLia.Forms.Controls.FlatButton buttonTypeTop;
		private ValleLia.Forms.Controls.FlatButton buttonTypeOtherDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeBottomDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeRightDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeLeftDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeFrontDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeTopDel;
		private ValleLia.Forms.Controls.FlatButton buttonTypeBottom;
		private ValleLia.Forms.Controls.FlatButton buttonTypeFront;
		private ValleLia.Forms.Controls.FlatButton buttonTypeOther;
		private TabControl tabControlPartsItem;
		private TabControl pictureBoxFolderPipe;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private GroupBox groupBox2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroupType;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxGroup3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline5;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline6;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadline7;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxItemName;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsName;
		private PictureBox pictureBoxItem;
		private PictureBox pictureTypeBack;
		private PictureBox pictureTypeBottom;
		private PictureBox pictureTypeRight;
		private PictureBox pictureTypeFront;
		private PictureBox pictureTypeLeft;
		private PictureBox pictureTypeTop;
		private PictureBox pictureTypeBack2;
		private PictureBox pictureTypeRight2;
		private PictureBox pictureTypeTop2;
		private PictureBox pictureTypeLeft2;
		private PictureBox pictureTypeOther2;
		private PictureBox pictureTypeBottom2;
		private PictureBox pictureTypeFront2;
		private PictureBox pictureBox1;
		private PictureBox pictureBox2;
		private PictureBox pictureBox7;
		private PictureBox pictureBox8;
		private PictureBox pictureBox10;
		private RadioButton radioButtonNonAggregate;
		private RadioButton radioButtonAggregate;
		private System.Windows.Forms.Label labelLastUpdate;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelID;
		private System.Windows.Forms.Label labelDateTitle;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelTypeBack;
		private System.Windows.Forms.Label labelTypeRight;
		private System.Windows.Forms.Label labelTypeLeft;
		private System.Windows.Forms.Label labelTypeTop;
		private System.Windows.Forms.Label labelTypeBottom;
		private System.Windows.Forms.Label labelTypeFront;
		private System.Windows.Forms.Label labelTypeOther;
		private ValleLia.Forms.Controls.DataGridView dataGridViewProperty;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadline1;
		private PictureBox pictureBox4;
		private ValleLia.Forms.Controls.FlatButton flatButton2;
		private ValleLia.Forms.Controls.FlatButton flatButton1;
		private PictureBox pictureBox3;
		private ValleLia.Forms.Controls.FlatButton buttonTypeSingleTopDel;
		private PictureBox pictureTypeSingleTop2;
		private ValleLia.Forms.Controls.FlatButton buttonTypeSingleTop;
		private RadioButton radioButtonPaperSize;
		private RadioButton radioButtonRealSize;
		private Button buttonPartsLoad;
		private GroupBox groupBoxS;
		private GroupBox groupBox6;
		private ValleLia.Forms.Controls.DataGridView dataGridViewChain;
		private GroupBox groupBox5;
		private GroupBox groupBox3;
		private PictureBox pictureTypeOther;
		private PictureBox pictureTypeSingleTop;
		private System.Windows.Forms.Label labelPartsNo;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label labelPartsName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label labelRevID;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsCode;
		private ValleLia.Forms.Controls.FlatButton buttonPropertyDown;
		private ValleLia.Forms.Controls.FlatButton buttonPropertyUp;
		private TabPage tabPage4;
		private CheckBox checkBoxPlaneViewInOther;
		private CheckBox checkBoxPlaneViewInSingle;
		private CheckBox checkBoxMoveByRoute;
		private ValleLia.Forms.Controls.HelpIcon helpIcon1;
		private ContextMenuStrip contextMenuStripDetailSetting;
		private ToolStripMenuItem ToolStripMenuItemHideArea;
		private ValleLia.Forms.Controls.FlatButton flatButtonDetailSetting;
		private ToolStripMenuItem ToolStripMenuItemAdjustConnectingPort;
		private ToolStripMenuItem ToolStripMenuItemSymbolSubScript;
		private ValleLia.Forms.Controls.FlatButton buttonChainDown;
		private ValleLia.Forms.Controls.FlatButton buttonChainUp;
		private Button buttonChainEdit;
		private DataGridViewTextBoxColumn columnChainID;
		private DataGridViewTextBoxColumn columnChainName;
		private DataGridViewTextBoxColumn columnChainSize;
		private DataGridViewTextBoxColumn columnChainFlow;
		private ToolStripMenuItem ToolStripMenuItemSymbolRatio;
		private TabPage tabPage5;
		private ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityVA;
		private ValleLia.Forms.Controls.ValueBox valueBoxElLoadCapacityKW;
		private ValleLia.Forms.Controls.ValueBox valueBoxElExtraLength;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityKVA;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxUseElLoadCapacityW;
		private System.Windows.Forms.CheckBox checkBoxIsAutoOffsetForElectricWire;
		private System.Windows.Forms.CheckBox checkBoxMoveWithWire;
		private ValleLia.Forms.Controls.ValueBox valueBoxElPhase;
		private ValleLia.Forms.Controls.ValueBox valueBoxElVoltage;
		private ValleLia.Forms.Controls.ValueBox valueBoxElOpeMaxCurrent;
		private ValleLia.Forms.Controls.ValueBox valueBoxElConstructionSection;
		private ValleLia.Forms.Controls.ValueBox valueBoxElStartMethod;
		private ValleLia.Forms.Controls.ValueBox valueBoxElOpeRatedCurrent;
		private DataGridViewTextBoxColumn columnPropertyName;
		private DataGridViewTextBoxColumn columnPropertyValue;
		private DataGridViewTextBoxColumn columnPropertyStem;
		private GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox valueBoxEntityClass4;
		private System.Windows.Forms.Label labelEntityType4;
		private System.Windows.Forms.Label labelEntityType4Title;
		private ValleLia.Forms.Controls.ValueBox valueBoxStem;
		private ValleLia.Forms.Controls.ValueBox valueBoxRatioStandard;

		/// <summary>
		/// Container disposed by ReleaseComponents; it may be null, so that method checks before
		/// calling Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Property

		private bool init;

		/// <summary>
		/// Selects how the dialog is being used; the members are compared by value, not by any
		/// numbering that callers can rely on.
		/// </summary>
		public enum EditTypes
		{
			New,
			Edit,
			NewClone,
			ViewnMaskEdit,
			// the item dialog's OnInitialize (UserPartsCreateItemDialog.ChainPreviewAndInitialize.cs) takes these
			UserPartsAdd,
			UserPartsEdit,
			UserPartsReplace
		}
		/// <summary>
		/// No initializer and not set in the constructor, so it starts as New, the first member
		/// with the value 0, until other code assigns it.
		/// </summary>
		EditTypes editType;

		/// <summary>
		/// Public field with no initializer here, so it holds the enum's zero value until a caller
		/// sets it.
		/// </summary>
		public ValleLia.Databases.Part.ViewMaskFlags ViewMaskFlag;

		ValleLia.Tools.SpotPartsTree editTreeFolder;

		ValleLia.Databases.PartsItem editPartsItem;
		ValleLia.Entities.Facility.FacilityEntity editEntity;

		SpotPartsCommandArg arg;

		LightDistributionDataPanel lightPanel;//照明専用機能

		bool onButton;
		/// <summary>
		/// These three flags start false; the explicit false on each is the same as the default for
		/// bool.
		/// </summary>
		bool adjustConnectingPortDisable = false;
		bool registerHideAreaEnable = false;
		bool beforeSinglePaperMode = false;

		/// <summary>
		/// No initializer and not set in the constructor, so both start at 0.
		/// </summary>
		int flatComboBoxUseElLoadCapacityW_Selected;
		int flatComboBoxUseElLoadCapacityKVA_Selected;

		ValleLia.Tools.SymbolRatioByViewScale symbolRatioByViewScale;

		#endregion
		/// <summary>
		/// Public and not assigned in the constructor, so it stays null until the caller sets it
		/// after construction.
		/// </summary>
		public Command Command;
		public UserPartsCreateItemDialog()
		{
			// Becomes true only as the last step of the try block, so any exception thrown earlier
			// leaves it false for the finally block to see.
			bool initialized = false;
			try
			{
				// Must run first, because every later line in this block reads control fields such
				// as buttonPropertyUp and radioButtonPaperSize, which would still be null before
				// it.
				InitializeComponent();
				// Runs after the controls exist and receives the whole form, so any font change
				// can reach the child controls already added.
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				// FixedSingle gives a single-line border that the user cannot drag to resize,
				// whatever the designer set.
				this.FormBorderStyle = FormBorderStyle.FixedSingle;

				// SmallImages comes from ValleLia.Application through the using static directive
				// and is indexed by a string key, so each icon is looked up by name.
				buttonPropertyUp.Image = SmallImages["ArrowUp"];
				buttonPropertyDown.Image = SmallImages["ArrowDown"];
				
				buttonPartsLoad.Image = SmallImages["Dropper"];

				// Real size is derived from paper size rather than set on its own, so the two
				// always start as opposites: paper false gives real true.
				this.radioButtonPaperSize.Checked = false;
				this.radioButtonRealSize.Checked = !this.radioButtonPaperSize.Checked;

				// 初期選択
				this.pictureBoxItem.Image = SmallImages["Cmd.Parts.UserPartsCreateItemDialog.Dir5"];
				// Keeps the form reachable at least until this point in the constructor.
				GC.KeepAlive(this);
				initialized = true;
			}
			finally
			{
				// False here means an exception is on its way out; there is no catch, so after the
				// cleanup below the same exception reaches the caller.
				if (!initialized)
				{
					// Calls Form's Dispose(bool) directly, not through virtual dispatch, so any
					// Dispose override in this class does not run on a partly built form.
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Frees only the component container; the controls on the form are not touched here.
		/// </summary>
		private void ReleaseComponents()
		{
			// Skips disposal when the container field is null, so a call with no container does
			// not throw.
			if (components != null)
			{
				components.Dispose();
			}
			
			// Keeps the form reachable until after the container has been disposed.
			GC.KeepAlive(this);
		}
	}
}
