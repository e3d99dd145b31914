/*
 * A Windows Forms user control that edits text-creation settings: font family, text size, ratio,
 * angle, placement, base alignment, and a line option with edge mark, decoration and length.
 * InitContextPanel must run before any change handler, because it stores the format and arrow
 * objects that every handler writes into; until then panelFormat and panelArrow are null. Private
 * properties wrap single controls and convert values, and each handler copies one property into
 * panelFormat or panelArrow and then calls Application.CommandOperation.RepeatTemp. The format
 * preset list and the dropper menu share one context menu, which is cleared and refilled each time
 * it opens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ValleLia.Commands.Parts;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Label = System.Windows.Forms.Label;
using Rectangle = System.Drawing.Rectangle;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;

namespace ValleLia.Commands.Facility
{
	public class CalcTextCreateContext: UserControl
	{
		private ComboBoxWithHeadline comboBoxDecoration;
		private FlatButton buttonPlacementRight;
		private FlatButton buttonPlacementCenter;
		private FlatButton buttonPlacementLeft;
		private EdgeMarkComboBox edgeMarkComboBox1;
		private CheckBox checkBoxCreateLine;
		private GroupBox groupBox1;
		protected FlatButton buttonAlignVRightBottom;
		protected FlatButton buttonAlignVBottom;
		protected FlatButton buttonAlignVLeftBottom;
		protected FlatButton buttonAlignVRight;
		protected FlatButton buttonAlignVCenter;
		protected FlatButton buttonAlignVLeft;
		protected FlatButton buttonAlignVRightTop;
		protected FlatButton buttonAlignVTop;
		protected FlatButton buttonAlignVLeftTop;
		private Label label1;
		private FontComboBox comboBoxFamilyName;
		private ComboBoxWithHeadline comboBoxRatio;
		private ComboBoxWithHeadline comboBoxTextSize;
		private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
		private ComboBoxWithHeadline comboBoxAngle;
		private ContextMenuStrip contextMenuStripSizeSet;
		private FlatButton dropDownButton;
		private FlatButton etcButton;
		private SplitFlatButton buttonDropper;
		private TextBoxWithHeadline textBoxWithHeadlineLength;
		private System.ComponentModel.IContainer components;

		private TextCreatePanelFormat1 panelFormat;
		private CalcTextCreatePanelArrow panelArrow;

		bool linkMode;
		bool editMode;

		private Command command;
		/// <summary>
		/// Fills the pick lists from the application's value lists. If a list is missing, its combo
		/// box stays empty. Decoration takes the list's names, while ratio and text size take its
		/// values. Angle gets five fixed entries.
		/// </summary>
		public CalcTextCreateContext(Command command)
		{
			InitializeComponent();
			this.command = command;

			ValueList list;
			const string decoration = "TextDecoration";
			list = Application.ValueLists[decoration];
			if (list != null) {
				this.comboBoxDecoration.Items.AddRange(list.GetNameArray());
			}

			const string ratio = "Percent";
			list = ValleLia.Application.ValueLists[ratio];
			if (list != null) {
				this.comboBoxRatio.Items.AddRange(list.GetValueArray());
			}

			const string size = "TextSizePaper";
			list = Application.ValueLists[size];
			if (list != null) {
				this.comboBoxTextSize.Items.AddRange(list.GetValueArray());
			}

			this.comboBoxAngle.Items.AddRange(new string[] {"-90", "-45", "0", "45", "90"});


			// GC.KeepAlive(this) keeps this instance reachable up to this point. Most members
			// below end the same way.
			GC.KeepAlive(this);
		}
		/// <summary>
		/// 使用されているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// When disposing, Clean_up runs first, and the finally block calls base.Dispose(true)
			// even if Clean_up throws. On the finalizer path only base.Dispose(false) runs.
			if (disposing) {
				try {
					Clean_up();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}
		/// <summary>
		/// The components container owns contextMenuStripSizeSet, which was created with it, so
		/// disposing the container also disposes that menu.
		/// </summary>
		private void Clean_up()
		{
			if (components != null) {
				components.Dispose();
			}
			GC.KeepAlive(this);
		}
		#region Windows フォーム デザイザによって生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を あるいは 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalcTextCreateContext));
			this.comboBoxDecoration = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonPlacementRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonPlacementCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonPlacementLeft = new ValleLia.Forms.Controls.FlatButton();
			this.edgeMarkComboBox1 = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.checkBoxCreateLine = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.textBoxWithHeadlineDecorationSize = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.comboBoxAngle = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.buttonDropper = new ValleLia.Forms.Controls.SplitFlatButton();
			this.textBoxWithHeadlineLength = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxDecoration
			// 
			this.comboBoxDecoration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.comboBoxDecoration, "comboBoxDecoration");
			this.comboBoxDecoration.Name = "comboBoxDecoration";
			this.comboBoxDecoration.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.comboBoxDecoration.SelectedIndexChanged += new System.EventHandler(this.comboBoxDecoration_SelectedIndexChanged);
			// 
			// buttonPlacementRight
			// 
			this.buttonPlacementRight.ButtonImageKey = "TextAlignRight";
			resources.ApplyResources(this.buttonPlacementRight, "buttonPlacementRight");
			this.buttonPlacementRight.Name = "buttonPlacementRight";
			this.buttonPlacementRight.ShowImage = true;
			this.buttonPlacementRight.ShowText = false;
			this.buttonPlacementRight.Click += new System.EventHandler(this.buttonPlacementRight_Click);
			// 
			// buttonPlacementCenter
			// 
			this.buttonPlacementCenter.ButtonImageKey = "TextAlignCenter";
			resources.ApplyResources(this.buttonPlacementCenter, "buttonPlacementCenter");
			this.buttonPlacementCenter.Name = "buttonPlacementCenter";
			this.buttonPlacementCenter.ShowImage = true;
			this.buttonPlacementCenter.ShowText = false;
			this.buttonPlacementCenter.Click += new System.EventHandler(this.buttonPlacementCenter_Click);
			// 
			// buttonPlacementLeft
			// 
			this.buttonPlacementLeft.ButtonImageKey = "TextAlignLeft";
			resources.ApplyResources(this.buttonPlacementLeft, "buttonPlacementLeft");
			this.buttonPlacementLeft.Name = "buttonPlacementLeft";
			this.buttonPlacementLeft.ShowImage = true;
			this.buttonPlacementLeft.ShowText = false;
			this.buttonPlacementLeft.Click += new System.EventHandler(this.buttonPlacementLeft_Click);
			// 
			// edgeMarkComboBox1
			// 
			resources.ApplyResources(this.edgeMarkComboBox1, "edgeMarkComboBox1");
			this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
			this.edgeMarkComboBox1.Reverse = false;
			this.edgeMarkComboBox1.SelectedEdgeMarkName = "";
			this.edgeMarkComboBox1.SelectedIndexChanged += new System.EventHandler(this.edgeMarkComboBox1_SelectedIndexChanged);
			// 
			// checkBoxCreateLine
			// 
			this.checkBoxCreateLine.Checked = true;
			this.checkBoxCreateLine.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxCreateLine, "checkBoxCreateLine");
			this.checkBoxCreateLine.Name = "checkBoxCreateLine";
			this.checkBoxCreateLine.UseVisualStyleBackColor = true;
			this.checkBoxCreateLine.CheckedChanged += new System.EventHandler(this.checkBoxCreateLine_CheckedChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox1.Controls.Add(this.buttonAlignVRight);
			this.groupBox1.Controls.Add(this.buttonAlignVCenter);
			this.groupBox1.Controls.Add(this.buttonAlignVLeft);
			this.groupBox1.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox1.Controls.Add(this.buttonAlignVTop);
			this.groupBox1.Controls.Add(this.buttonAlignVLeftTop);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// buttonAlignVRightBottom
			// 
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.Click += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVBottom
			// 
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.Click += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.Click += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVRight
			// 
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.Click += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVCenter
			// 
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.Click += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVLeft
			// 
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.Click += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// buttonAlignVRightTop
			// 
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.Click += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVTop
			// 
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.Click += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVLeftTop
			// 
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.Click += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxFamilyName
			// 
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
			// 
			// textBoxWithHeadlineDecorationSize
			// 
			resources.ApplyResources(this.textBoxWithHeadlineDecorationSize, "textBoxWithHeadlineDecorationSize");
			this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
			this.textBoxWithHeadlineDecorationSize.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.textBoxWithHeadlineDecorationSize.TextChanged += new System.EventHandler(this.textBoxWithHeadlineDecorationSize_TextChanged);
			// 
			// comboBoxAngle
			// 
			resources.ApplyResources(this.comboBoxAngle, "comboBoxAngle");
			this.comboBoxAngle.Name = "comboBoxAngle";
			this.comboBoxAngle.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.comboBoxAngle.TextChanged += new System.EventHandler(this.comboBoxAngle_TextChanged);
			// 
			// contextMenuStripSizeSet
			// 
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			// 
			// dropDownButton
			// 
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// etcButton
			// 
			this.etcButton.ButtonImageKey = "TextFormatDetail";
			this.etcButton.FlatStyle = false;
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// buttonDropper
			// 
			resources.ApplyResources(this.buttonDropper, "buttonDropper");
			this.buttonDropper.ButtonImageKey = "Dropper";
			this.buttonDropper.FlatStyle = false;
			this.buttonDropper.HelpTopic = null;
			this.buttonDropper.Name = "buttonDropper";
			this.buttonDropper.ShowImage = true;
			this.buttonDropper.ShowText = false;
			this.buttonDropper.DropDownButtonClick += new System.EventHandler(this.buttonDropper_DropDownButtonClick);
			this.buttonDropper.ButtonClick += new System.EventHandler(this.buttonDropper_ButtonClick);
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources(this.textBoxWithHeadlineLength, "textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.textBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.textBoxWithHeadlineLength_TextChanged);
			// 
			// CalcTextCreateContext
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBoxWithHeadlineLength);
			this.Controls.Add(this.comboBoxFamilyName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDropper);
			this.Controls.Add(this.dropDownButton);
			this.Controls.Add(this.comboBoxAngle);
			this.Controls.Add(this.etcButton);
			this.Controls.Add(this.textBoxWithHeadlineDecorationSize);
			this.Controls.Add(this.comboBoxRatio);
			this.Controls.Add(this.comboBoxTextSize);
			this.Controls.Add(this.buttonPlacementLeft);
			this.Controls.Add(this.buttonPlacementCenter);
			this.Controls.Add(this.edgeMarkComboBox1);
			this.Controls.Add(this.checkBoxCreateLine);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonPlacementRight);
			this.Controls.Add(this.comboBoxDecoration);
			this.Name = "CalcTextCreateContext";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Maps straight to the decoration combo's SelectedIndex, which is -1 when nothing is
		/// selected. Index 4 is the one value that enables the decoration-size box, both in
		/// InitContextPanel and in the selection handler.
		/// </summary>
		private int DecorationSelectIndex {
			get {
				int val = this.comboBoxDecoration.SelectedIndex;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.comboBoxDecoration.SelectedIndex = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Backed by checkBoxCreateLine, which the designer sets to checked.
		/// </summary>
		private bool IsArrow {
			get {
				bool val = this.checkBoxCreateLine.Checked;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.checkBoxCreateLine.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The combo stores the edge mark as a name. The getter parses it with StringConvert.ToEnum
		/// and the setter uses the enum's ToString, so a value round-trips through the name.
		/// </summary>
		private EdgeMark.Type ArrowType {
			get {
				EdgeMark.Type val = StringConvert.ToEnum<EdgeMark.Type>(this.edgeMarkComboBox1.SelectedEdgeMarkName);
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString();
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Of the three buttons, the getter tests left, then center. Any other state, including
		/// none checked, reads as RightBottom. The setter checks right for RightBottom and center
		/// for Center, and any other value checks left. For example, setting Alignment.Top checks
		/// the left button and reads back as LeftTop.
		/// </summary>
		private Alignment Placement {
			get {
				if (this.buttonPlacementLeft.Checked) {
					GC.KeepAlive(this);
					return Alignment.LeftTop;
				}
				else if (buttonPlacementCenter.Checked) {
					GC.KeepAlive(this);
					return Alignment.Center;
				}
				else {
					return Alignment.RightBottom;
				}
			}
			set {
				// 右
				if (		value == Alignment.RightBottom)				{
					this.buttonPlacementRight.Checked = true;
					this.buttonPlacementLeft.Checked = false;
					this.buttonPlacementCenter.Checked = false;
				}
					// 中
				else if (value == Alignment.Center)				{
					this.buttonPlacementCenter.Checked = true;
					this.buttonPlacementLeft.Checked = false;
					this.buttonPlacementRight.Checked = false;
				}
					// 左
				else {
					this.buttonPlacementLeft.Checked = true;
					this.buttonPlacementCenter.Checked = false;
					this.buttonPlacementRight.Checked = false;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The getter tests eight of the nine grid buttons in order and returns LeftTop when none
		/// of them is checked. It never reads the LeftTop button itself.
		/// </summary>
		private Alignment BaseAlignment {
			get {
				if (this.buttonAlignVTop.Checked) {
					GC.KeepAlive(this);
					return Alignment.Top;
				}
				else if (this.buttonAlignVRightTop.Checked) {
					GC.KeepAlive(this);
					return Alignment.RightTop;
				}
				else if (this.buttonAlignVLeft.Checked) {
					GC.KeepAlive(this);
					return Alignment.Left;
				}
				else if (this.buttonAlignVCenter.Checked) {
					GC.KeepAlive(this);
					return Alignment.Center;
				}
				else if (this.buttonAlignVRight.Checked) {
					GC.KeepAlive(this);
					return Alignment.Right;
				}
				else if (this.buttonAlignVLeftBottom.Checked) {
					GC.KeepAlive(this);
					return Alignment.LeftBottom;
				}
				else if (this.buttonAlignVBottom.Checked) {
					GC.KeepAlive(this);
					return Alignment.Bottom;
				}
				else if (this.buttonAlignVRightBottom.Checked) {
					GC.KeepAlive(this);
					return Alignment.RightBottom;
				}
				else {
					return Alignment.LeftTop;
				}
			}
			// Clears all nine buttons first, so exactly one stays checked. Values with no case
			// fall to default and check LeftTop.
			set {
				this.buttonAlignVLeftTop.Checked = false;
				this.buttonAlignVTop.Checked = false;
				this.buttonAlignVRightTop.Checked = false;
				this.buttonAlignVLeft.Checked = false;
				this.buttonAlignVCenter.Checked = false;
				this.buttonAlignVRight.Checked = false;
				this.buttonAlignVLeftBottom.Checked = false;
				this.buttonAlignVBottom.Checked = false;
				this.buttonAlignVRightBottom.Checked = false;

				switch (value) {
					case Alignment.LeftTop:
					default:		this.buttonAlignVLeftTop.Checked = true;	break;
					case Alignment.Top:		this.buttonAlignVTop.Checked = true;	break;
					case Alignment.RightTop:		this.buttonAlignVRightTop.Checked = true;	break;
					case Alignment.Left: 		this.buttonAlignVLeft.Checked = true; 		break;
					case Alignment.Center: 		this.buttonAlignVCenter.Checked = true; 	break;
					case Alignment.Right: 		this.buttonAlignVRight.Checked = true;	 	break;
					case Alignment.LeftBottom:	this.buttonAlignVLeftBottom.Checked = true;	break;
					case Alignment.Bottom:	this.buttonAlignVBottom.Checked = true;	break;
					case Alignment.RightBottom:	this.buttonAlignVRightBottom.Checked = true;	break;
				}
				GC.KeepAlive(this);
			}
		}
		private string FamilyName {
			get {
				string val = this.comboBoxFamilyName.FamilyName;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.comboBoxFamilyName.FamilyName = value;
				GC.KeepAlive(this);
			}
		}
		private double TextSize {
			get {
				double val = this.comboBoxTextSize.ValueDouble;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.comboBoxTextSize.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// The combo holds a percentage and the property a factor. A combo value of 150 reads as
		/// 1.5, and setting 0.8 writes 80.
		/// </summary>
		private double Magnification {
			get {
				double val = this.comboBoxRatio.ValueDouble * 0.01;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.comboBoxRatio.ValueDouble = value * 100;
				GC.KeepAlive(this);
			}
		}
		private double DecorationSize {
			get {
				double val = this.textBoxWithHeadlineDecorationSize.ValueDouble;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.textBoxWithHeadlineDecorationSize.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		private double Angle {
			get {
				double val = this.comboBoxAngle.ValueDouble;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.comboBoxAngle.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		private double Length {
			get {
				double val = this.textBoxWithHeadlineLength.ValueDouble;
				GC.KeepAlive(this);
				return val;
			}
			set {
				this.textBoxWithHeadlineLength.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
		public void InitContextPanel(TextCreatePanelFormat1 format, CalcTextCreatePanelArrow arrow)
		{
			// Assigned before the property writes below, because those writes may raise the change
			// handlers, which write into panelFormat.
			panelFormat = format;

			FamilyName = format.FamilyName;
			TextSize = panelFormat.TextSize;
			Magnification = panelFormat.Magnification;
			Angle = panelFormat.Angle;
			Placement = panelFormat.Placement;
			BaseAlignment = panelFormat.BaseAlignment;

			// Likewise set before the arrow properties are written, since their handlers write
			// into panelArrow.
			panelArrow = arrow;

			DecorationSelectIndex = arrow.DecorationSelectIndex;
			IsArrow = panelArrow.IsArrow;
			ArrowType = panelArrow.ArrowType;
			DecorationSize = panelArrow.DecorationSize;
			Length = panelArrow.Length;

			// Applies the index-4 rule for the decoration-size box. Afterwards the check-box
			// handler is called directly with null arguments, which it never reads. That call
			// matches the enabled state of the edge-mark, alignment and length controls to
			// IsArrow, writes IsArrow back and calls RepeatTemp.
			if (DecorationSelectIndex == 4) {
				this.textBoxWithHeadlineDecorationSize.Enabled = true;
			}
			else {
				this.textBoxWithHeadlineDecorationSize.Enabled = false;
			}
			// 線を引く断面線指示線 アロータイプ
			checkBoxCreateLine_CheckedChanged(null, null);
		}

		/// <summary>
		/// Runs for a preset item built in splitButtonEtc_DropDownButtonClick, whose Tag holds its
		/// TextFormatSetting. After the format is assigned, the family, size and ratio controls are
		/// reloaded from panelFormat.
		/// </summary>
		private void OnClickMenuStripSizeSet(object sender, System.EventArgs e)
		{
			TextCreatePanelInformationDialog dialog;
			ToolStripItem stripItem = (sender as ToolStripItem);
			if (stripItem != null) {
				panelFormat.Format = (stripItem.Tag as TextFormatSetting);
				FamilyName = panelFormat.FamilyName;
				TextSize = panelFormat.TextSize;
				Magnification = panelFormat.Magnification;

				// The check uses the newly assigned format: a text size of 50 or more with a
				// StandardScale other than 1. Unless the stored parameter is true, the information
				// dialog appears, and Yes resets StandardScale to 1. The dialog's IsNext is saved
				// under the same name, and once it is stored as true the dialog is skipped.
				if (panelFormat.Format.TextSize >= 50 && panelFormat.StandardScale != 1) {
					const string name = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					if (!Application.Parameters.GetBoolean(name, false)) {
						dialog = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dialog, Application.MainForm) == DialogResult.Yes) {
							panelFormat.StandardScale = 1;
						}
						Application.Parameters.set_Boolean(name, dialog.IsNext);
					}
				}

				Application.CommandOperation.RepeatTemp();
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Stores the index and enables the decoration-size box only for index 4.
		/// </summary>
		private void comboBoxDecoration_SelectedIndexChanged(object sender, EventArgs e)
		{
			panelArrow.DecorationSelectIndex = DecorationSelectIndex;

			if (DecorationSelectIndex == 4) {
				this.textBoxWithHeadlineDecorationSize.Enabled = true;
			}
			else {
				this.textBoxWithHeadlineDecorationSize.Enabled = false;
			}
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// With the line option on, the edge-mark combo and the length box are enabled and the
		/// base-alignment group is disabled. With it off, the reverse holds.
		/// </summary>
		private void checkBoxCreateLine_CheckedChanged(object sender, EventArgs e)
		{
			panelArrow.IsArrow = IsArrow;
			this.edgeMarkComboBox1.Enabled = panelArrow.IsArrow;
			this.groupBox1.Enabled = ! panelArrow.IsArrow;
			this.textBoxWithHeadlineLength.Enabled = panelArrow.IsArrow;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		private void edgeMarkComboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			panelArrow.ArrowType = ArrowType;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		private void radioButtonBaseAlignment_CheckedChanged(object sender, EventArgs e)
		{
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Toggles this button. If it ends up unchecked, center becomes checked, so one placement
		/// button always stays checked. Clicking an already checked button therefore moves on:
		/// right to center here, center to left and left to right in the next two handlers.
		/// </summary>
		private void buttonPlacementRight_Click(object sender, EventArgs e)
		{
			this.buttonPlacementRight.Checked = ! this.buttonPlacementRight.Checked;
			if (this.buttonPlacementRight.Checked) {
				this.buttonPlacementCenter.Checked = false;
				this.buttonPlacementLeft.Checked = false;
			}
			else {
				this.buttonPlacementCenter.Checked = true;
				this.buttonPlacementLeft.Checked = false;
			}
			panelFormat.Placement = Placement;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Unchecking center hands the check to left.
		/// </summary>
		private void buttonPlacementCenter_Click(object sender, EventArgs e)
		{
			this.buttonPlacementCenter.Checked = ! this.buttonPlacementCenter.Checked;
			if (this.buttonPlacementCenter.Checked) {
				this.buttonPlacementRight.Checked = false;
				this.buttonPlacementLeft.Checked = false;
			}
			else {
				this.buttonPlacementRight.Checked = false;
				this.buttonPlacementLeft.Checked = true;
			}
			panelFormat.Placement = Placement;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Unchecking left hands the check to right.
		/// </summary>
		private void buttonPlacementLeft_Click(object sender, EventArgs e)
		{
			this.buttonPlacementLeft.Checked = ! this.buttonPlacementLeft.Checked;
			if (this.buttonPlacementLeft.Checked) {
				this.buttonPlacementRight.Checked = false;
				this.buttonPlacementCenter.Checked = false;
			}
			else {
				this.buttonPlacementCenter.Checked = false;
				this.buttonPlacementRight.Checked = true;
			}
			panelFormat.Placement = Placement;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
		private void comboBoxFamilyName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			panelFormat.FamilyName = FamilyName;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void comboBoxTextSize_TextChanged(object sender, System.EventArgs e)
		{
			TextFormatSetting setting = panelFormat.Format;
			panelFormat.TextSize = TextSize;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void comboBoxRatio_TextChanged(object sender, System.EventArgs e)
		{
			panelFormat.Magnification = Magnification;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Sets the grid through the BaseAlignment setter and reads it back through the getter. For
		/// LeftTop, none of the eight tested buttons is checked, so the getter's fallback returns
		/// LeftTop.
		/// </summary>
		private void buttonAlignVLeftTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.LeftTop;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.Top;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVRightTop_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.RightTop;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVLeft_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.Left;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVCenter_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.Center;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVRight_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.Right;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVLeftBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.LeftBottom;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.Bottom;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void buttonAlignVRightBottom_Click(object sender, System.EventArgs e)
		{
			BaseAlignment = Alignment.RightBottom;
			panelFormat.BaseAlignment = BaseAlignment;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copies the decoration size into panelArrow. While the box is disabled, its value stays
		/// as last set.
		/// </summary>
		private void textBoxWithHeadlineDecorationSize_TextChanged(object sender, System.EventArgs e)
		{
			panelArrow.DecorationSize = DecorationSize;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		private void comboBoxAngle_TextChanged(object sender, System.EventArgs e)
		{
			panelFormat.Angle = Angle;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}

		// 書式
		private void splitButtonEtc_ButtonClick(object sender, System.EventArgs e)
		{
			// Opens the style dialog for text creation, seeded with panelFormat's current format
			// and style and with the command's drawing mode. The style is changed only on OK.
			TextMeasureStyleDialog dialog;

			// テキスト作成ダイアログのスタイル設定値を保持
			TextCreatePanelFormat1.TextStyle style = panelFormat.Style;

			// ダイアログの作成
			dialog = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextCreate);

			// ダイアログの位置設定
			Rectangle buttonRect = etcButton.Bounds;
			// Places the dialog as a drop-down under etcButton, converting the button's bounds to
			// screen coordinates first.
			Size size = dialog.Size;
			Rectangle dialogRect = ValleLia.Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(buttonRect), size);
			dialog.Bounds = dialogRect;

			dialog.TabPageIndex = 0;

			// 書式設定
			dialog.Format = panelFormat.Format;

			// テキスト作成ダイアログのスタイル設定値で初期化
			dialog.Billboard = style.Billboard;
			dialog.Background = style.Background;
			// The drawing mode comes from the command, not from the stored style, and it is not
			// written back afterwards.
			dialog.DrawingMode = command.SelectDrawingMode;
			dialog.StandardScale = style.StandardScale;

			// ダイアログ
			if (Application.ModalDialog.Show(dialog, Application.MainForm) == DialogResult.OK) {
				// テキスト作成ダイアログのスタイル設定値を更新
				style.Billboard = dialog.Billboard;
				// The edited copy of the style is assigned back to panelFormat.Style in one step.
				style.Background = dialog.Background;
				style.StandardScale = dialog.StandardScale;
				panelFormat.Style = style;

				// 拡大率変更に伴い警告ダイアログを表示して必要に応じて元の設定値へ戻す
				if (panelFormat.Format.TextSize >= 50 && panelFormat.StandardScale != 1) {
					const string name = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
					if (!Application.Parameters.GetBoolean(name, false)) {
						TextCreatePanelInformationDialog dlg = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(dlg, Application.MainForm) == DialogResult.Yes) {
							panelFormat.StandardScale = 1;
						}
						Application.Parameters.set_Boolean(name, dlg.IsNext);
					}
				}

				// テキスト設定更新
				panelFormat.Format = dialog.Format;
				// Reloads the family, size and ratio controls from panelFormat after the dialog's
				// format has been stored.
				FamilyName = panelFormat.FamilyName;
				TextSize = panelFormat.TextSize;
				Magnification = panelFormat.Magnification;
				Application.CommandOperation.RepeatTemp();
			}
			GC.KeepAlive(this);
		}

		private void splitButtonEtc_DropDownButtonClick(object sender, System.EventArgs e)
		{
			// Rebuilds the preset menu from Application.TextFormatSettings on every open. Each
			// item is tagged with its setting for OnClickMenuStripSizeSet, and the menu is shown
			// just below dropDownButton.
			this.contextMenuStripSizeSet.Items.Clear();
			int length = Application.TextFormatSettings.Count;
			for (int index = 0;index < length;++index) {
				TextFormatSetting setting = Application.TextFormatSettings[index];
				string name = setting.FormatName;
				this.contextMenuStripSizeSet.Items.Add(name , null , new System.EventHandler(OnClickMenuStripSizeSet));
				int newIndex = this.contextMenuStripSizeSet.Items.Count - 1;
				this.contextMenuStripSizeSet.Items[newIndex].Tag = setting;
			}

			FlatButton relative = dropDownButton;
			this.contextMenuStripSizeSet.Show(relative, 0, dropDownButton.Height);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Forwards the click to panelFormat and then closes the form that hosts this control.
		/// </summary>
		private void OnSelectSpuitClicked(object sender, EventArgs e)
		{
			panelFormat.OnSelectSpuitClicked(sender, e);  
			this.ParentForm.Close();
			GC.KeepAlive(this);
		}
		private void buttonDropper_ButtonClick(object sender, System.EventArgs e)
		{
			// Hands the whole-setting dropper action to panelFormat and closes the host form, as
			// the menu entry does.
			panelFormat.OnTextSettingSpuitClicked(sender, e);
			this.ParentForm.Close();
			GC.KeepAlive(this);
		}
		private void buttonDropper_DropDownButtonClick(object sender, EventArgs e)
		{
			// Reuses the same context menu, cleared so that only the single dropper entry remains.
			// Its check mark mirrors panelFormat.SelectSpuitChecked.
			this.contextMenuStripSizeSet.Items.Clear();

			const string dropper = "Dropper";
			string formatName = "スポイト(項目指定)";
			ToolStripMenuItem item = (this.contextMenuStripSizeSet.Items.Add(formatName , Application.SmallImages[dropper] , new System.EventHandler(OnSelectSpuitClicked)) as ToolStripMenuItem);
			if (item != null) {
				item.Checked = panelFormat.SelectSpuitChecked;
			}
			SplitFlatButton relative = buttonDropper;
			this.contextMenuStripSizeSet.Show(relative , 0 , buttonDropper.Height);
			GC.KeepAlive(this);
		}
		private void textBoxWithHeadlineLength_TextChanged(object sender, System.EventArgs e)
		{
			// Copies the length into panelArrow. The box is enabled only while the line option is
			// on.
			panelArrow.Length = Length;
			Application.CommandOperation.RepeatTemp();
			GC.KeepAlive(this);
		}
	}
}
