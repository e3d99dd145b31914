using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Drawing.Text;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Entities.Facility.RouteInfomationText;
using ValleLia.Math;

namespace ValleLia.Commands.Facility
{
	public class RouteInfomationTextCreateContextPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>内容パネル</summary>
		public RouteInfomationTextCreateContentPanel panelContent;
		/// <summary>番号パネル</summary>
		public RouteInfomationTextCreateNumberPanel panelNumber;
		/// <summary>スタイルパネル</summary>
		public RouteInfomationTextCreateStylePanel panelStyle;
		/// <summary>書式パネル</summary>
		public TextCreatePanelFormat1 panelFormat;
		/// <summary>属性付与方法パネル</summary>
		public RouteInfomationTextCreateFabricateApproachPanel panelFabricateApproach;

		#region コンストラクタ

		/// <summary>
		/// 各パネルの設定を受け取ってコンテキストパネルを作成します。
		/// </summary>
		public RouteInfomationTextCreateContextPanel(
			RouteInfomationTextCreateContentPanel panelContent,
			RouteInfomationTextCreateNumberPanel panelNumber,
			RouteInfomationTextCreateStylePanel panelStyle,
			TextCreatePanelFormat1 panelFormat,
			RouteInfomationTextCreateFabricateApproachPanel panelFabricateApproach,
			Dictionary<string, List<string>> customPropertyNames )
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont( this );

			this.panelContent = panelContent;
			this.panelNumber = panelNumber;
			this.panelStyle = panelStyle;
			this.panelFormat = panelFormat;
			this.panelFabricateApproach = panelFabricateApproach;

			//カスタムプロパティ名は複製して保持する
			this.customPropertyNames = new Dictionary<string, List<string>>();
			foreach ( var key in customPropertyNames.Keys )
			{
				this.customPropertyNames[key] = new List<string>();
				this.customPropertyNames[key].AddRange( customPropertyNames[key] );
			}

			var percentList = ValleLia.Application.ValueLists["Percent"];
			if ( percentList != null )
			{
				this.comboBoxRatio.Items.AddRange( percentList.GetValueArray() );
			}

			var textSizeList = ValleLia.Application.ValueLists["TextSizePaper"];
			if ( textSizeList != null )
			{
				this.comboBoxTextSize.Items.AddRange( textSizeList.GetValueArray() );
			}

			bStarted = false;
			InitParam();
		}

		#endregion

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード

        private bool bStarted ;
        private String formatType;
        private RouteInfomationTextCreateStylePanelDropDown dlg   ;
        private Dictionary<string,List<string>> customPropertyNames;

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RouteInfomationTextCreateContextPanel));
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.panel4 = new System.Windows.Forms.Panel();
			this.flatButtonDropper = new ValleLia.Forms.Controls.FlatButton();
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentLeft = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignmentCenter = new ValleLia.Forms.Controls.FlatButton();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.buttonAlignVAuto = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftBottom = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRight = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVCenter = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeft = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVRightTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVTop = new ValleLia.Forms.Controls.FlatButton();
			this.buttonAlignVLeftTop = new ValleLia.Forms.Controls.FlatButton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxWithHeadlineTextMode = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxNoPrint = new System.Windows.Forms.CheckBox();
			this.buttonMode = new ValleLia.Forms.Controls.FlatButton();
			this.panel5 = new System.Windows.Forms.Panel();
			this.checkBoxOnlyOne = new System.Windows.Forms.CheckBox();
			this.checkBoxFitting = new System.Windows.Forms.CheckBox();
			this.checkBoxRoute = new System.Windows.Forms.CheckBox();
			this.labelTarget = new System.Windows.Forms.Label();
			this.labelSelect = new System.Windows.Forms.Label();
			this.radioButtonMulti = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.comboBoxWithHeadlineBaseFloor = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonEditPattern = new FlatButton();
			this.flatComboBoxPattern = new ValleLia.Forms.Controls.FlatComboBox();
			this.panel4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel5.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// panel4
			// 
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Controls.Add(this.flatButtonDropper);
			this.panel4.Controls.Add(this.dropDownButton);
			this.panel4.Controls.Add(this.etcButton);
			this.panel4.Controls.Add(this.buttonAlignmentLeft);
			this.panel4.Controls.Add(this.buttonAlignmentRight);
			this.panel4.Controls.Add(this.buttonAlignmentCenter);
			this.panel4.Controls.Add(this.label2);
			this.panel4.Controls.Add(this.comboBoxFamilyName);
			this.panel4.Controls.Add(this.comboBoxRatio);
			this.panel4.Controls.Add(this.comboBoxTextSize);
			this.panel4.Controls.Add(this.groupBox2);
			this.panel4.Name = "panel4";
			// 
			// flatButtonDropper
			// 
			resources.ApplyResources(this.flatButtonDropper, "flatButtonDropper");
			this.flatButtonDropper.ButtonImageKey = "Dropper";
			this.flatButtonDropper.FlatStyle = false;
			this.flatButtonDropper.Name = "flatButtonDropper";
			this.flatButtonDropper.ShowImage = true;
			this.flatButtonDropper.ShowText = false;
			this.flatButtonDropper.ButtonClick += new System.EventHandler(this.flatButtonDropper_ButtonClick);
			// 
			// dropDownButton
			// 
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// etcButton
			// 
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.ButtonImageKey = "TextFormatDetail";
			this.etcButton.FlatStyle = false;
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// buttonAlignmentLeft
			// 
			resources.ApplyResources(this.buttonAlignmentLeft, "buttonAlignmentLeft");
			this.buttonAlignmentLeft.ButtonImageKey = "TextAlignLeft";
			this.buttonAlignmentLeft.Name = "buttonAlignmentLeft";
			this.buttonAlignmentLeft.ShowImage = true;
			this.buttonAlignmentLeft.ShowText = false;
			this.buttonAlignmentLeft.ButtonClick += new System.EventHandler(this.buttonAlignmentLeft_Click);
			// 
			// buttonAlignmentRight
			// 
			resources.ApplyResources(this.buttonAlignmentRight, "buttonAlignmentRight");
			this.buttonAlignmentRight.ButtonImageKey = "TextAlignRight";
			this.buttonAlignmentRight.Name = "buttonAlignmentRight";
			this.buttonAlignmentRight.ShowImage = true;
			this.buttonAlignmentRight.ShowText = false;
			this.buttonAlignmentRight.ButtonClick += new System.EventHandler(this.buttonAlignmentRight_Click);
			// 
			// buttonAlignmentCenter
			// 
			resources.ApplyResources(this.buttonAlignmentCenter, "buttonAlignmentCenter");
			this.buttonAlignmentCenter.ButtonImageKey = "TextAlignCenter";
			this.buttonAlignmentCenter.Name = "buttonAlignmentCenter";
			this.buttonAlignmentCenter.ShowImage = true;
			this.buttonAlignmentCenter.ShowText = false;
			this.buttonAlignmentCenter.ButtonClick += new System.EventHandler(this.buttonAlignmentCenter_Click);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// comboBoxFamilyName
			// 
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.BoxOnly = true;
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.MaxLength = 0x17;
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.MaxLength = 0x17;
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.buttonAlignVAuto);
			this.groupBox2.Controls.Add(this.buttonAlignVRightBottom);
			this.groupBox2.Controls.Add(this.buttonAlignVBottom);
			this.groupBox2.Controls.Add(this.buttonAlignVLeftBottom);
			this.groupBox2.Controls.Add(this.buttonAlignVRight);
			this.groupBox2.Controls.Add(this.buttonAlignVCenter);
			this.groupBox2.Controls.Add(this.buttonAlignVLeft);
			this.groupBox2.Controls.Add(this.buttonAlignVRightTop);
			this.groupBox2.Controls.Add(this.buttonAlignVTop);
			this.groupBox2.Controls.Add(this.buttonAlignVLeftTop);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// buttonAlignVAuto
			// 
			resources.ApplyResources(this.buttonAlignVAuto, "buttonAlignVAuto");
			this.buttonAlignVAuto.ButtonImageKey = "SteelAlignVAuto";
			this.buttonAlignVAuto.Name = "buttonAlignVAuto";
			this.buttonAlignVAuto.ShowImage = true;
			this.buttonAlignVAuto.ButtonClick += new System.EventHandler(this.buttonAlignVAuto_Click);
			// 
			// buttonAlignVRightBottom
			// 
			resources.ApplyResources(this.buttonAlignVRightBottom, "buttonAlignVRightBottom");
			this.buttonAlignVRightBottom.ButtonImageKey = "SteelAlignVRightBottom";
			this.buttonAlignVRightBottom.Name = "buttonAlignVRightBottom";
			this.buttonAlignVRightBottom.ShowImage = true;
			this.buttonAlignVRightBottom.ShowText = false;
			this.buttonAlignVRightBottom.ButtonClick += new System.EventHandler(this.buttonAlignVRightBottom_Click);
			// 
			// buttonAlignVBottom
			// 
			resources.ApplyResources(this.buttonAlignVBottom, "buttonAlignVBottom");
			this.buttonAlignVBottom.ButtonImageKey = "SteelAlignVBottom";
			this.buttonAlignVBottom.Name = "buttonAlignVBottom";
			this.buttonAlignVBottom.ShowImage = true;
			this.buttonAlignVBottom.ShowText = false;
			this.buttonAlignVBottom.ButtonClick += new System.EventHandler(this.buttonAlignVBottom_Click);
			// 
			// buttonAlignVLeftBottom
			// 
			resources.ApplyResources(this.buttonAlignVLeftBottom, "buttonAlignVLeftBottom");
			this.buttonAlignVLeftBottom.ButtonImageKey = "SteelAlignVLeftBottom";
			this.buttonAlignVLeftBottom.Name = "buttonAlignVLeftBottom";
			this.buttonAlignVLeftBottom.ShowImage = true;
			this.buttonAlignVLeftBottom.ShowText = false;
			this.buttonAlignVLeftBottom.ButtonClick += new System.EventHandler(this.buttonAlignVLeftBottom_Click);
			// 
			// buttonAlignVRight
			// 
			resources.ApplyResources(this.buttonAlignVRight, "buttonAlignVRight");
			this.buttonAlignVRight.ButtonImageKey = "SteelAlignVRight";
			this.buttonAlignVRight.Name = "buttonAlignVRight";
			this.buttonAlignVRight.ShowImage = true;
			this.buttonAlignVRight.ShowText = false;
			this.buttonAlignVRight.ButtonClick += new System.EventHandler(this.buttonAlignVRight_Click);
			// 
			// buttonAlignVCenter
			// 
			resources.ApplyResources(this.buttonAlignVCenter, "buttonAlignVCenter");
			this.buttonAlignVCenter.ButtonImageKey = "SteelAlignVCenter";
			this.buttonAlignVCenter.Name = "buttonAlignVCenter";
			this.buttonAlignVCenter.ShowImage = true;
			this.buttonAlignVCenter.ShowText = false;
			this.buttonAlignVCenter.ButtonClick += new System.EventHandler(this.buttonAlignVCenter_Click);
			// 
			// buttonAlignVLeft
			// 
			resources.ApplyResources(this.buttonAlignVLeft, "buttonAlignVLeft");
			this.buttonAlignVLeft.ButtonImageKey = "SteelAlignVLeft";
			this.buttonAlignVLeft.Name = "buttonAlignVLeft";
			this.buttonAlignVLeft.ShowImage = true;
			this.buttonAlignVLeft.ShowText = false;
			this.buttonAlignVLeft.ButtonClick += new System.EventHandler(this.buttonAlignVLeft_Click);
			// 
			// buttonAlignVRightTop
			// 
			resources.ApplyResources(this.buttonAlignVRightTop, "buttonAlignVRightTop");
			this.buttonAlignVRightTop.ButtonImageKey = "SteelAlignVRightTop";
			this.buttonAlignVRightTop.Name = "buttonAlignVRightTop";
			this.buttonAlignVRightTop.ShowImage = true;
			this.buttonAlignVRightTop.ShowText = false;
			this.buttonAlignVRightTop.ButtonClick += new System.EventHandler(this.buttonAlignVRightTop_Click);
			// 
			// buttonAlignVTop
			// 
			resources.ApplyResources(this.buttonAlignVTop, "buttonAlignVTop");
			this.buttonAlignVTop.ButtonImageKey = "SteelAlignVTop";
			this.buttonAlignVTop.Name = "buttonAlignVTop";
			this.buttonAlignVTop.ShowImage = true;
			this.buttonAlignVTop.ShowText = false;
			this.buttonAlignVTop.ButtonClick += new System.EventHandler(this.buttonAlignVTop_Click);
			// 
			// buttonAlignVLeftTop
			// 
			resources.ApplyResources(this.buttonAlignVLeftTop, "buttonAlignVLeftTop");
			this.buttonAlignVLeftTop.ButtonImageKey = "SteelAlignVLeftTop";
			this.buttonAlignVLeftTop.Name = "buttonAlignVLeftTop";
			this.buttonAlignVLeftTop.ShowImage = true;
			this.buttonAlignVLeftTop.ShowText = false;
			this.buttonAlignVLeftTop.ButtonClick += new System.EventHandler(this.buttonAlignVLeftTop_Click);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.label1);
			this.panel3.Controls.Add(this.comboBoxWithHeadlineTextMode);
			this.panel3.Controls.Add(this.checkBoxNoPrint);
			this.panel3.Controls.Add(this.buttonMode);
			this.panel3.Name = "panel3";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxWithHeadlineTextMode
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineTextMode, "comboBoxWithHeadlineTextMode");
			this.comboBoxWithHeadlineTextMode.MaxLength = 0x7ffe;
			this.comboBoxWithHeadlineTextMode.Name = "comboBoxWithHeadlineTextMode";
			this.comboBoxWithHeadlineTextMode.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineTextMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithHeadlineTextMode_SelectedIndexChanged);
			// 
			// checkBoxNoPrint
			// 
			resources.ApplyResources(this.checkBoxNoPrint, "checkBoxNoPrint");
			this.checkBoxNoPrint.Name = "checkBoxNoPrint";
			this.checkBoxNoPrint.UseVisualStyleBackColor = true;
			this.checkBoxNoPrint.CheckedChanged += new System.EventHandler(this.checkBoxNoPrint_CheckedChanged);
			// 
			// buttonMode
			// 
			resources.ApplyResources(this.buttonMode, "buttonMode");
			this.buttonMode.DropDownButton = true;
			this.buttonMode.FlatStyle = false;
			this.buttonMode.LargeImage = true;
			this.buttonMode.Name = "buttonMode";
			this.buttonMode.ShowImage = true;
			this.buttonMode.Vertical = true;
			this.buttonMode.ButtonClick += new System.EventHandler(this.buttonMode_Click);
			// 
			// panel5
			// 
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Controls.Add(this.checkBoxOnlyOne);
			this.panel5.Controls.Add(this.checkBoxFitting);
			this.panel5.Controls.Add(this.checkBoxRoute);
			this.panel5.Controls.Add(this.labelTarget);
			this.panel5.Controls.Add(this.labelSelect);
			this.panel5.Controls.Add(this.radioButtonMulti);
			this.panel5.Controls.Add(this.radioButtonSingle);
			this.panel5.Name = "panel5";
			// 
			// checkBoxOnlyOne
			// 
			resources.ApplyResources(this.checkBoxOnlyOne, "checkBoxOnlyOne");
			this.checkBoxOnlyOne.Checked = true;
			this.checkBoxOnlyOne.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxOnlyOne.Name = "checkBoxOnlyOne";
			this.checkBoxOnlyOne.UseVisualStyleBackColor = true;
			this.checkBoxOnlyOne.CheckedChanged += new System.EventHandler(this.CheckBoxOnlyOne_CheckedChanged);
			// 
			// checkBoxFitting
			// 
			resources.ApplyResources(this.checkBoxFitting, "checkBoxFitting");
			this.checkBoxFitting.Checked = true;
			this.checkBoxFitting.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFitting.Name = "checkBoxFitting";
			this.checkBoxFitting.UseVisualStyleBackColor = true;
			this.checkBoxFitting.CheckedChanged += new System.EventHandler(this.CheckBoxFitting_CheckedChanged);
			// 
			// checkBoxRoute
			// 
			resources.ApplyResources(this.checkBoxRoute, "checkBoxRoute");
			this.checkBoxRoute.Checked = true;
			this.checkBoxRoute.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRoute.Name = "checkBoxRoute";
			this.checkBoxRoute.UseVisualStyleBackColor = true;
			this.checkBoxRoute.CheckedChanged += new System.EventHandler(this.CheckBoxRoute_CheckedChanged);
			// 
			// labelTarget
			// 
			resources.ApplyResources(this.labelTarget, "labelTarget");
			this.labelTarget.Name = "labelTarget";
			// 
			// labelSelect
			// 
			resources.ApplyResources(this.labelSelect, "labelSelect");
			this.labelSelect.Name = "labelSelect";
			// 
			// radioButtonMulti
			// 
			resources.ApplyResources(this.radioButtonMulti, "radioButtonMulti");
			this.radioButtonMulti.Name = "radioButtonMulti";
			this.radioButtonMulti.UseVisualStyleBackColor = true;
			this.radioButtonMulti.CheckedChanged += new System.EventHandler(this.RadioButtonSingleMulti_CheckedChanged);
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Checked = true;
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.RadioButtonSingleMulti_CheckedChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.comboBoxWithHeadlineBaseFloor);
			this.panel2.Name = "panel2";
			// 
			// comboBoxWithHeadlineBaseFloor
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBaseFloor, "comboBoxWithHeadlineBaseFloor");
			this.comboBoxWithHeadlineBaseFloor.MaxLength = 0x7ffe;
			this.comboBoxWithHeadlineBaseFloor.Name = "comboBoxWithHeadlineBaseFloor";
			this.comboBoxWithHeadlineBaseFloor.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineBaseFloor.SelectedValueChanged += new System.EventHandler(this.comboBoxWithHeadlineBaseFloor_SelectedValueChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add( this.buttonEditPattern );
			this.panel1.Controls.Add(this.flatComboBoxPattern);
			this.panel1.Name = "panel1";

			resources.ApplyResources(this.buttonEditPattern, "buttonEditPattern");
			this.buttonEditPattern.FlatStyle = false;
			this.buttonEditPattern.Name = "buttonEditPattern";
			this.buttonEditPattern.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
			this.buttonEditPattern.TextVerticalAlignment = FlatButton.TextAlignment.Right;
			this.buttonEditPattern.ButtonClick += new System.EventHandler(this.buttonEditPattern_Click);
			// 
			// flatComboBoxPattern
			// 
			resources.ApplyResources( this.flatComboBoxPattern, "flatComboBoxPattern" );
			this.flatComboBoxPattern.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBoxPattern.FlatStyle = false;
			this.flatComboBoxPattern.ItemImageKeyArray = new string[0];
			this.flatComboBoxPattern.ItemWidth = 60;
			this.flatComboBoxPattern.Name = "flatComboBoxPattern";
			this.flatComboBoxPattern.NoSelectedImageKey = null;
			this.flatComboBoxPattern.SelectedChanged += new System.EventHandler(this.flatComboBoxPattern_SelectedChanged);
			// 
			// RouteInfomationTextCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.panel3);
			this.Name = "RouteInfomationTextCreateContextPanel";
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel5.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private ValleLia.Forms.Controls.FlatComboBox flatComboBox1;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
		private System.Windows.Forms.ContextMenuStrip contextMenuStripSizeSet;
		private System.Windows.Forms.Panel panel4;
		private ValleLia.Forms.Controls.FlatButton flatButtonDropper;
		private ValleLia.Forms.Controls.FlatButton dropDownButton;
		private ValleLia.Forms.Controls.FlatButton etcButton;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentLeft;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignmentCenter;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.FontComboBox comboBoxFamilyName;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRatio;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxTextSize;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVAuto;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftBottom;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRight;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVCenter;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeft;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVRightTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVTop;
		private ValleLia.Forms.Controls.FlatButton buttonAlignVLeftTop;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineTextMode;
		private System.Windows.Forms.CheckBox checkBoxNoPrint;
		private ValleLia.Forms.Controls.FlatButton buttonMode;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.CheckBox checkBoxOnlyOne;
		private System.Windows.Forms.CheckBox checkBoxFitting;
		private System.Windows.Forms.CheckBox checkBoxRoute;
		private System.Windows.Forms.Label labelTarget;
		private System.Windows.Forms.Label labelSelect;
		private System.Windows.Forms.RadioButton radioButtonMulti;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.Panel panel2;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlineBaseFloor;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.FlatButton buttonEditPattern;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBoxPattern;

		#region 公開プロパティ

		/// <summary>書式モードを決めます。</summary>
		public RouteInfomationTextCreateStylePanel.RadioTypeFlags RadioType
		{
			set
			{
				switch ( value )
				{
					case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1:
						buttonMode.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleLeadline1";
						buttonMode.ButtonText = "引出し線";
						break;
					case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2:
						buttonMode.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleLeadline2";
						buttonMode.ButtonText = "引出し線 (角度指定)";
						break;
					case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center:
						buttonMode.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleCenter";
						buttonMode.ButtonText = "中央";
						break;
					case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route:
						buttonMode.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleRoute";
						buttonMode.ButtonText = "線上";
						break;
					case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free:
						buttonMode.ButtonImageKey = "Cmd.Facility.RouteInfomationTextCreate.StyleFree";
						buttonMode.ButtonText = "任意の位置";
						break;
				}
			}
		}

		/// <summary>文字副出力モードを決めます。</summary>
		public BaseAngleModeType BaseAngleMode
		{
			get
			{
				var mode = BaseAngleModeType.Parallel;
				if ( formatType == "WiringLength" )
				{
					mode = BaseAngleModeType.Horizon;
				}

				var dict = panelStyle.TextBaseAngleModeValueList;
				if ( dict == null )
					return mode;

				var value = dict.get_ValueOfName( comboBoxWithHeadlineTextMode.Text );
				if ( string.IsNullOrEmpty( value ) ) return mode;

				mode = value.ToEnum<BaseAngleModeType>();
				return mode;
			}
			set
			{
				var dict = panelStyle.TextBaseAngleModeValueList;
				if ( dict == null ) return;

				var index = dict.get_IndexOfValue( value.ToString() );
				index = index < 0 ? 0 : index;
				this.comboBoxWithHeadlineTextMode.SelectedIndex = index;
			}
		}

		/// <summary>文字副に適用するフォント名を設定します。</summary>
		public string FamilyName
		{
			get { return this.comboBoxFamilyName.FamilyName; }
			set { this.comboBoxFamilyName.FamilyName = value; }
		}

		/// <summary>文字副に適用する書式を設定します。</summary>
		public double TextSize
		{
			get { return this.comboBoxTextSize.ValueDouble; }
			set { this.comboBoxTextSize.ValueDouble = value; }
		}

		/// <summary>文字副に適用する拡大率を設定します。</summary>
		public double Magnification
		{
			get { return ( this.comboBoxRatio.ValueDouble * 0.01 ); }
			set { this.comboBoxRatio.ValueDouble = ( value * 100 ); }
		}

		/// <summary>引出し位置配置方法を取得・設定します。</summary>
		public Alignment Placement
		{
			get
			{
				if ( buttonAlignmentLeft.Checked ) return Alignment.LeftTop;
				else if ( buttonAlignmentCenter.Checked ) return Alignment.Center;

				return Alignment.RightBottom;
			}
			set
			{
				switch ( value )
				{
					case Alignment.RightBottom:
						buttonAlignmentLeft.Checked = false;
						buttonAlignmentCenter.Checked = false;
						buttonAlignmentRight.Checked = true;
						break;

					case Alignment.Center:
						buttonAlignmentLeft.Checked = false;
						buttonAlignmentCenter.Checked = true;
						buttonAlignmentRight.Checked = false;
						break;

					default:
						buttonAlignmentLeft.Checked = true;
						buttonAlignmentCenter.Checked = false;
						buttonAlignmentRight.Checked = false;
						break;
				}
			}
		}

		/// <summary>配置する基点を取得・設定します。</summary>
		public Alignment BaseAlignment
		{
			get
			{
				if ( buttonAlignVTop.Checked )
				{
					return Alignment.Top;
				}
				else if ( buttonAlignVRightTop.Checked )
				{
					return Alignment.RightTop;
				}
				else if ( buttonAlignVLeft.Checked )
				{
					return Alignment.Left;
				}
				else if ( buttonAlignVCenter.Checked )
				{
					return Alignment.Center;
				}
				else if ( buttonAlignVRight.Checked )
				{
					return Alignment.Right;
				}
				else if ( buttonAlignVLeftBottom.Checked )
				{
					return Alignment.LeftBottom;
				}
				else if ( buttonAlignVBottom.Checked )
				{
					return Alignment.Bottom;
				}
				else if ( buttonAlignVRightBottom.Checked )
				{
					return Alignment.RightBottom;
				}

				return Alignment.LeftTop;
			}
			set
			{
				this.buttonAlignVAuto.Checked = false;
				this.buttonAlignVLeftTop.Checked = false;
				this.buttonAlignVTop.Checked = false;
				this.buttonAlignVRightTop.Checked = false;
				this.buttonAlignVLeft.Checked = false;
				this.buttonAlignVCenter.Checked = false;
				this.buttonAlignVRight.Checked = false;
				this.buttonAlignVLeftBottom.Checked = false;
				this.buttonAlignVBottom.Checked = false;
				this.buttonAlignVRightBottom.Checked = false;

				switch ( value )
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

					case Alignment.Center:
						this.buttonAlignVCenter.Checked = true;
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
				}
			}
		}
		
		/// <summary>配置する基点を手動指定する/しないを取得/設定します。</summary>
		public bool BaseAlignmentManualed
		{
			get { return !buttonAlignVAuto.Checked; }
			set
			{
				buttonAlignVAuto.Checked = !value;

				if ( BaseAlignmentManualed == false )
				{
					this.buttonAlignVLeftTop.Checked = false;
					this.buttonAlignVTop.Checked = false;
					this.buttonAlignVRightTop.Checked = false;
					this.buttonAlignVLeft.Checked = false;
					this.buttonAlignVCenter.Checked = false;
					this.buttonAlignVRight.Checked = false;
					this.buttonAlignVLeftBottom.Checked = false;
					this.buttonAlignVBottom.Checked = false;
					this.buttonAlignVRightBottom.Checked = false;
				}
			}
		}

		/// <summary>使用する標準配管基礎階
		/// データベース(this.database)と BaseFloorNameから求める
		/// 基礎階コンボボックスがVisibleの場合、BaseFloorNameを設定し、
		/// 選択されたBaseFloorName を取得する
		/// </summary>
		public String BaseFloorName {
            get {
                if (comboBoxWithHeadlineBaseFloor.SelectedIndex <= 0) {
                    //-空文字を戻すことで、データべースの値が変わらない。
                    return "";
                }
                
                return comboBoxWithHeadlineBaseFloor.Value;
            }

            set {
                if( string.IsNullOrEmpty(value))
                {
                    comboBoxWithHeadlineBaseFloor.SelectedIndex = 0;
                    return;
                }
                comboBoxWithHeadlineBaseFloor.Value = value;

            }
		}

		/// <summary>複数選択する/しないを取得/設定します。</summary>
		public bool FabricateMultiSelect
		{
			get { return this.radioButtonMulti.Checked; }
			set
			{
				this.radioButtonMulti.Checked = value;
				this.radioButtonSingle.Checked = !value;
			}
		}

		/// <summary>ルートを対象にする/しないを取得/設定します。</summary>
		public bool FabricateTargetRoute
		{
			get { return this.checkBoxRoute.Checked; }
			set { this.checkBoxRoute.Checked = value; }
		}

		/// <summary>継手を対象にする/しないを取得/設定します。</summary>
		public bool FabricateTargetFitting
		{
			get { return this.checkBoxFitting.Checked; }
			set { this.checkBoxFitting.Checked = value; }
		}

		/// <summary>1つのみ属性付与の対象とする/しないを取得/設定します。</summary>
		public bool FabricateOnlyOne
		{
			get { return this.checkBoxOnlyOne.Checked; }
			set { this.checkBoxOnlyOne.Checked = value; }
		}

		#endregion

		#region 内部メソッド、関数

		/// <summary>
		/// 外部から読み込んだパラメタをコントロールに反映させます。
		/// </summary>
		private void InitParam()
		{
			var dict2 = this.panelStyle.TextBaseAngleModeValueList;
			if ( dict2 != null )
			{
				//テキストと矢示線の向き
				comboBoxWithHeadlineTextMode.Items.AddRange(dict2.GetNameArray());
			}

			//標準配管基礎階コンボボックスの値を設定する。　 
			//値の設定はコンテンツパネル側から、フロア情報を取得して行う
			if (this.panelContent != null )
			{
				//「情報形式」の値を取得、保持する。
                this.formatType = panelContent.FormatType;

                String[] array = new String[panelContent.GetComboBoxItems().Count];
                panelContent.GetComboBoxItems().CopyTo(array, 0);

                flatComboBoxPattern.Items.AddRange(array);
                flatComboBoxPattern.Selected = panelContent.FormatNo;
                flatComboBoxPattern.NoSelectedText = panelContent.GetDisplayFormatString(panelContent.StringFormat);
                this.comboBoxWithHeadlineBaseFloor.Items.AddRange(panelContent.GetFloorNames().ToArray());
                this.BaseFloorName = panelContent.BaseFloorName;
				this.comboBoxWithHeadlineBaseFloor.Enabled = panelContent.BaseFloorEnabled();

            }
			else                
			{
				//標準配管基礎階オプション文字固定のときは基礎階パネルをVisible = false
				this.panel1.Visible = false;
				this.comboBoxWithHeadlineBaseFloor.Visible = false;
				if ( this.panelNumber != null )
				{
					this.formatType = panelNumber.FormatType;
				}
			}

			if ( this.comboBoxWithHeadlineBaseFloor.Visible == false ) 
				this.panel2.Visible = false;


			if ( this.panelStyle != null )
			{
				RadioType = this.panelStyle.RadioType;
                var index = -1;
                switch ( panelStyle.BaseAngleMode )
                {
			        case BaseAngleModeType.Parallel:
				        index = 0;
                        break;
			        case BaseAngleModeType.Horizon:
				        index = 1;
                        break;
			        case BaseAngleModeType.Vertical:
				        index = 2;
                        break;
                }

                if (formatType == "WiringLength")
                {
                    index -= 1;
                }

                index = index < 0 ? 0 : index;
                comboBoxWithHeadlineTextMode.SelectedIndex = index;
                
                this.checkBoxNoPrint.Checked = this.panelStyle.NoPrint;
			}

			if ( this.panelFormat != null )
			{
				this.FamilyName = this.panelFormat.FamilyName;
				this.TextSize = this.panelFormat.TextSize;
				this.Magnification = this.panelFormat.Magnification;
				this.Placement = this.panelFormat.Placement;
				this.BaseAlignment = this.panelFormat.BaseAlignment;
				this.BaseAlignmentManualed = this.panelFormat.BaseAlignmentManualed;
				this.flatButtonDropper.Checked = this.panelFormat.TextSettingSpuitChecked;
			}
			
			if ( this.panelFabricateApproach != null )
			{
				this.FabricateMultiSelect = this.panelFabricateApproach.MultipleSelectMode;
				if ( this.panelFabricateApproach.ShowTarget == true )
				{
					this.FabricateTargetRoute = this.panelFabricateApproach.CheckedRoute;
					this.FabricateTargetFitting = this.panelFabricateApproach.CheckedFitting;
				}
				else
				{
					this.labelTarget.Visible = false;
					this.checkBoxRoute.Visible = false;
					this.checkBoxFitting.Visible = false;
					int top = this.checkBoxOnlyOne.Top;
					int delta = this.panel5.Height - top;
					int h = this.labelTarget.Top + delta;
					this.panel5.Height = h;
					this.checkBoxOnlyOne.Top = this.labelTarget.Top;
				}
				this.FabricateOnlyOne = this.panelFabricateApproach.CheckedOnlyOne;
			}
			else
			{
				this.panel5.Visible = false;
			}

			this.MovePanels();

			bStarted = true;
		}

		/// <summary>パネルを連結して上に移動させます。</summary>
		private void MovePanels()
		{
			var list = new List<Control>( this.Controls.OfType<Control>() );
			list.Sort( ComparisonByTop );

			int h = 0;
			for ( int i = 0; i < list.Count; ++i )
			{
				var panel = list[i];
				if ( panel.Visible == true )
				{
					h += panel.Height;
					if ( i < ( list.Count - 1 ) )
						list[i + 1].Top = panel.Bottom;
				}
				else
				{
					if ( i < ( list.Count - 1 ) )
						list[i + 1].Top = panel.Top;
				}
			}

			if ( this.Height != h ) this.Height = h;
		}

		private int ComparisonByTop( Control x, Control y )
		{
			int value = ( x.Top - y.Top );
			return value;
		}

		public event EventHandler ComboBoxChanged;
		protected void raise_ComboBoxChanged(object sender, EventArgs e)
		{
			EventHandler h = this.ComboBoxChanged;
			if ( h != null )
				h( sender, e );
		}

		public event EventHandler RadioButtonChanged;
		protected void raise_RadioButtonChanged(object sender, EventArgs e)
		{
			EventHandler h = this.RadioButtonChanged;
			if ( h != null )
				h( sender, e );
		}

		public event EventHandler AngleChanged;
		protected void raise_AngleChanged(object sender, EventArgs e)
		{
			EventHandler h = this.AngleChanged;
			if ( h != null )
				h( sender, e );
		}

		public event EventHandler TextModeChanged;
		protected void raise_TextModeChanged(object sender, EventArgs e)
		{
			EventHandler h = this.TextModeChanged;
			if ( h != null )
				h( sender, e );
		}
        
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            if (dlg != null && panelStyle != null)
            {
                var type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1;
                switch (dlg.RadioTypeIndex)
                {
                    case 0:
                        type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1;
                        break;

                    case 1:
                        type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2;
                        break;

                    case 2:
                        type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center;
                        break;

                    case 3:
                        type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route;
                        break;

                    case 4:
                        type = RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free;
                        break;
                }

                this.RadioType = type;
                this.panelStyle.RadioType = type;
                this.panelStyle.ArrowType = dlg.ArrowType;
                this.panelStyle.ArrowLength = dlg.ArrowLength;
                this.panelStyle.ArrowDiameter = dlg.ArrowDiameter;
                this.panelStyle.ArrowWidth = dlg.ArrowWidth;
                this.panelStyle.Angle = dlg.Angle;
                this.panelStyle.PipeLead = dlg.PipeLead;
                this.panelStyle.DuctLead = dlg.DuctLead;
                this.panelStyle.SpiralLead = dlg.SpiralLead;
                this.panelStyle.CablerackLead = dlg.CablerackLead;
                this.panelStyle.TubeLead = dlg.TubeLead;
                this.panelStyle.DecorationOfFree = dlg.DecorationOfFree;
                this.panelStyle.DecorationOfLeadLine = dlg.DecorationOfLeadLine;
                this.panelStyle.DecorationSize = dlg.DecorationSize;
                this.panelStyle.MultiSelect = dlg.MultiSelect;
                this.panelStyle.Polyline = dlg.Polyline;
                this.panelStyle.FixPos = dlg.FixPos;

                if (dlg.RadioTypeChanged == true || dlg.MultiSelectChanged == true)
                {
                    raise_RadioButtonChanged(this, null);
                }
                if (dlg.AngleChanged == true)
                {
                    raise_AngleChanged(this, null);
                }
                this.raise_TextModeChanged(this, null);
                ValleLia.Application.CommandOperation.RepeatTemp();
            }
            dlg = null;
        }

        private void OnDropDownLeadLineTypeChanged(object sender, EventArgs e)
        {
            if (dlg != null)
            {
                var m = this.panelStyle;
                this.dlg.FixPos = m.GetFixPos(this.dlg.Polyline);
            }
        }

        private void OnClickMenuStripSizeSet(object sender, EventArgs e)
        {
            var item = sender as ToolStripItem;
            if (item != null)
            {
                var setting = (item.Tag as ValleLia.Tools.TextFormatSetting);

                this.panelFormat.Format = setting;
                bStarted = false;
                this.FamilyName = setting.FamilyName;
                this.TextSize = setting.TextSize;
                this.Magnification = setting.Magnification;
                bStarted = true;

                // 標準基本文字高さを1以上設定した時に、もし設定した標準尺度が1未満だったら警告を
                // 表示する
                if (this.panelFormat.Format.TextSize >= 50.0 && this.panelFormat.StandardScale != 1.0)
                {
                    string key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                    if (ValleLia.Application.Parameters.GetBoolean(key, false) == false)
                    {
                        var d = new TextCreatePanelInformationDialog();
                        if (ValleLia.Application.ModalDialog.Show(d, ValleLia.Application.MainForm) == DialogResult.Yes)
                        {
                            this.panelFormat.StandardScale = 1.0;
                        }

                        key = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";
                        ValleLia.Application.Parameters.set_Boolean(key, d.IsNext);
                    }
                }
            }

            raise_TextModeChanged(this, null);
        }

        private void flatComboBoxPattern_SelectedChanged(object sender, EventArgs e)
        {
            if (this.bStarted == true)
            {
                if (this.panelContent != null)
                {
                    this.panelContent.FormatNo = this.flatComboBoxPattern.Selected;
                    if (this.panelContent.FormatNo == -1)
                    {
                        string key = this.formatType;
                        this.Placement = ValleLia.Application.RouteInformationSettings.GetNotFoundAlignment(key).ToEnum<ValleLia.Drawing.Text.Alignment>();
                    }
                    else
                    {
                        var dcpanel = this.panelContent;
                        string key = this.formatType;
                        var setting = ValleLia.Application.RouteInformationSettings.GetAlignment(key, dcpanel.FormatNo);
                        this.Placement = setting.ToEnum<ValleLia.Drawing.Text.Alignment>();
                    }
                    this.raise_ComboBoxChanged(this, null);
                    this.comboBoxWithHeadlineBaseFloor.Enabled = panelContent.BaseFloorEnabled();
                    this.BaseFloorName = this.panelContent.BaseFloorName;
                }
            }
        }

        private void buttonEditPattern_Click(object sender, EventArgs e)
        {
            if ( this.panelContent != null )
            {
                var d 
                    = new RouteInfomationFormatEditDialog ( 
                            this.panelContent.FormatType, 
                            true, 
                            this.customPropertyNames );
                d.Format = this.panelContent.StringFormat;
                d.Document = this.panelContent.Document;

                var name = "Cmd.Facility.RouteInfomationFormatEditDialog.Size";
                if ( ValleLia.Application.ModalDialog.Show ( 
                    d, ValleLia.Application.MainForm, name ) == DialogResult.OK)
                {
                    this.panelContent.SetFlatComboBox();
                    this.panelContent.StringFormat = d.Format;

                    this.flatComboBoxPattern.Items.Clear();
                    var array = new String[this.panelContent.GetComboBoxItems().Count];
                    this.panelContent.GetComboBoxItems().CopyTo(array, 0);
                    this.flatComboBoxPattern.Items.AddRange( array );
                    this.flatComboBoxPattern.Selected = this.panelContent.FormatNo;
                    this.flatComboBoxPattern.NoSelectedText = this.panelContent.GetDisplayFormatString(
                                                                    this.panelContent.StringFormat );
                    this.raise_ComboBoxChanged(this, null);
                    this.comboBoxWithHeadlineBaseFloor.Enabled = panelContent.BaseFloorEnabled();

                }
            }
        }

        private void buttonMode_Click(object sender, EventArgs e)
        {
            if (this.panelStyle != null)
            {
                var rect = this.buttonMode.ClientRectangle;
                rect.Width -= 1;
                rect.Height -= 1;
                this.dlg = new RouteInfomationTextCreateStylePanelDropDown(this.formatType);
                this.dlg.DropDownClosed += this.OnDropDownClosed;
                var size = this.dlg.Size;
                var bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.buttonMode.RectangleToScreen(rect), size);
                this.dlg.Bounds = bounds;
                switch (this.panelStyle.RadioType)
                {
                    case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline1:
                        this.dlg.RadioTypeIndex = 0;
                        break;

                    case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Leadline2:
                        this.dlg.RadioTypeIndex = 1;
                        break;

                    case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Center:
                        this.dlg.RadioTypeIndex = 2;
                        break;

                    case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Route:
                        this.dlg.RadioTypeIndex = 3;
                        break;

                    case RouteInfomationTextCreateStylePanel.RadioTypeFlags.Free:
                        this.dlg.RadioTypeIndex = 4;
                        break;
                }
                this.dlg.ArrowWidth = this.panelStyle.ArrowWidth;
                this.dlg.ArrowLength = this.panelStyle.ArrowLength;
                this.dlg.ArrowDiameter = this.panelStyle.ArrowDiameter;
                this.dlg.ArrowType = this.panelStyle.ArrowType;
                this.dlg.Angle = this.panelStyle.Angle;
                this.dlg.PipeLead = this.panelStyle.PipeLead;
                this.dlg.DuctLead = this.panelStyle.DuctLead;
                this.dlg.SpiralLead = this.panelStyle.SpiralLead;
                this.dlg.CablerackLead = this.panelStyle.CablerackLead;
                this.dlg.TubeLead = this.panelStyle.TubeLead;
                this.dlg.DecorationOfFree = this.panelStyle.DecorationOfFree;
                this.dlg.DecorationOfLeadLine = this.panelStyle.DecorationOfLeadLine;
                this.dlg.DecorationSize = this.panelStyle.DecorationSize;
                this.dlg.MultiSelect = this.panelStyle.MultiSelect;
                this.dlg.Polyline = this.panelStyle.Polyline;
                this.dlg.FixPos = this.panelStyle.FixPos;
                this.dlg.EnabledDecoration = this.panelStyle.EnabledDecoration;
                this.dlg.LeadLineTypeChanged += this.OnDropDownLeadLineTypeChanged;
                this.dlg.Show(this);
            }
        }

		private void comboBoxWithHeadlineTextMode_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelStyle != null )
				{
					panelStyle.BaseAngleMode = BaseAngleMode;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.FamilyName = FamilyName;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void comboBoxTextSize_TextChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.TextSize = TextSize;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void comboBoxRatio_TextChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.Magnification = Magnification;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void buttonAlignmentLeft_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = true;
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentRight.Checked = false;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.Placement = Placement;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void buttonAlignmentCenter_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentCenter.Checked = true;
			this.buttonAlignmentRight.Checked = false;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.Placement = Placement;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void buttonAlignmentRight_Click(object sender, EventArgs e)
		{
			this.buttonAlignmentLeft.Checked = false;
			this.buttonAlignmentCenter.Checked = false;
			this.buttonAlignmentRight.Checked = true;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.Placement = Placement;
					raise_TextModeChanged( this, null );
				}
				ValleLia.Application.CommandOperation.RepeatTemp();
			}
		}

		private void buttonAlignVAuto_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = false;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVLeftTop_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.LeftTop;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVTop_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.Top;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVRightTop_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.RightTop;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVLeft_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.Left;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVCenter_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.Center;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVRight_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.Right;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVLeftBottom_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.LeftBottom;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVBottom_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.Bottom;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void buttonAlignVRightBottom_Click(object sender, EventArgs e)
		{
			this.BaseAlignmentManualed = true;
			this.BaseAlignment = Alignment.RightBottom;

			if ( bStarted == true )
			{
				if ( panelFormat != null )
				{
					panelFormat.BaseAlignmentManualed = this.BaseAlignmentManualed;
					panelFormat.BaseAlignment = this.BaseAlignment;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void checkBoxNoPrint_CheckedChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelStyle != null )
				{
					panelStyle.NoPrint = checkBoxNoPrint.Checked;
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void splitButtonEtc_ButtonClick(object sender, EventArgs e)
		{
			if ( panelFormat != null )
			{
				var dlg = new TextMeasureStyleDialog( TextMeasureStyleDialog.DialogType.Property );
				var point2 = this.etcButton.Bounds;
				var rectangle = ValleLia.Forms.ControlPaint.GetDropDownBounds( this.panel4.RectangleToScreen(point2), dlg.Size );
				dlg.Bounds = rectangle;
				dlg.TabPageIndex = 0;
				dlg.Format = panelFormat.Format;
				dlg.Billboard = panelFormat.Style.Billboard;
                dlg.Background = panelFormat.Style.Background;
				dlg.StandardScale = panelFormat.StandardScale;
				if ( ValleLia.Application.ModalDialog.Show( dlg, ValleLia.Application.MainForm ) == DialogResult.OK )
				{
					panelFormat.Format = dlg.Format;

					this.bStarted = false;
					this.FamilyName = dlg.FamilyName;
					this.TextSize = dlg.TextSize;
					this.Magnification = dlg.Magnification;
					this.bStarted = true;

					var style = panelFormat.Style;
					style.Billboard = dlg.Billboard;
					style.Background = dlg.Background;
					style.StandardScale = dlg.StandardScale ;
					panelFormat.Style = style;
					
					raise_TextModeChanged( this, null );
				}
			}
		}

		private void splitButtonEtc_DropDownButtonClick(object sender, EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			var count = ValleLia.Application.TextFormatSettings.Count;
			for ( int i = 0; i < count; ++i )
			{
				var setting = ValleLia.Application.TextFormatSettings[i];
				this.contextMenuStripSizeSet.Items.Add( setting.FormatName, null, this.OnClickMenuStripSizeSet );
				int index = ( this.contextMenuStripSizeSet.Items.Count - 1 );
				this.contextMenuStripSizeSet.Items[index].Tag = setting;
			}

            var control = this.dropDownButton;
			this.contextMenuStripSizeSet.Show( control, 0, this.dropDownButton.Height );
		}

		private void flatButtonDropper_ButtonClick(object sender, EventArgs e)
		{
			this.panelFormat.OnTextSettingSpuitClicked( sender, e );
			this.ParentForm.Close();
		}

		private void comboBoxWithHeadlineBaseFloor_SelectedValueChanged( object sender, EventArgs e )
		{
            if ( bStarted == true )
            {
                if (this.panelContent != null)
                {
                    panelContent.BaseFloorName = BaseFloorName;
                }
            }
		}

		private void RadioButtonSingleMulti_CheckedChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelFabricateApproach != null )
					panelFabricateApproach.MultipleSelectMode = FabricateMultiSelect;
			}
		}

		private void CheckBoxRoute_CheckedChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( ( checkBoxRoute.Visible == true ) && ( panelFabricateApproach != null ) )
					panelFabricateApproach.CheckedRoute = this.FabricateTargetRoute;
			}
		}

		private void CheckBoxFitting_CheckedChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( ( checkBoxFitting.Visible == true ) && ( panelFabricateApproach != null ) )
					panelFabricateApproach.CheckedFitting = this.FabricateTargetFitting;
			}
		}

		private void CheckBoxOnlyOne_CheckedChanged(object sender, EventArgs e)
		{
			if ( bStarted == true )
			{
				if ( panelFabricateApproach != null )
					panelFabricateApproach.CheckedOnlyOne = this.FabricateOnlyOne;
			}
		}
		#endregion

		
	}
}
