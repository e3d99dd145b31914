using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Forms;

namespace ValleLia.Commands.Architecture
{
	partial class FireCompartmentCreateContextPanel 
	{
		private System.Windows.Forms.RadioButton radioButtonPoint;
		private System.Windows.Forms.RadioButton radioButtonEntity;
		private System.Windows.Forms.Panel panel2;
		private ValleLia.Forms.Controls.FlatRadioButton radioButtonFloor;
		private ValleLia.Forms.Controls.FlatRadioButton radioButtonWall;
		private ValleLia.Forms.Controls.FlatRadioButton radioButtonArcWall;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.ValueBox height2TextBox;
		private ValleLia.Forms.Controls.ValueBox height1TextBox;
		private ValleLia.Forms.Controls.FlatComboBox floor2FlatComboBox;
		private ValleLia.Forms.Controls.FlatComboBox floor1FlatComboBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxSemiFireProtect;
		private System.Windows.Forms.CheckBox checkBoxFireProtect;
		private System.Windows.Forms.CheckBox checkBoxDisplay;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel panel3;
		private ValleLia.Forms.Controls.FlatComboBox buttonFireCompartmentTypeList;
		private ValleLia.Forms.Controls.FlatButton buttonSetting;
		private ValleLia.Forms.Controls.CheckBox checkBoxDrawingToFloorHeight;

        /// <summary> 
        /// 必要なデザイン変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージア リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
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

		#region コンポーネント デザイナで生成されたコード

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FireCompartmentCreateContextPanel));
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.radioButtonFloor = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonWall = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonArcWall = new ValleLia.Forms.Controls.FlatRadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.height2TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.height1TextBox = new ValleLia.Forms.Controls.ValueBox();
			this.floor2FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.floor1FlatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.checkBoxSemiFireProtect = new System.Windows.Forms.CheckBox();
			this.checkBoxFireProtect = new System.Windows.Forms.CheckBox();
			this.checkBoxDisplay = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.buttonSetting = new ValleLia.Forms.Controls.FlatButton();
			this.buttonFireCompartmentTypeList = new ValleLia.Forms.Controls.FlatComboBox();
			this.checkBoxDrawingToFloorHeight = new ValleLia.Forms.Controls.CheckBox();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.RadioButtonPoint_CheckedChanged);
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.RadioButtonEntity_CheckedChanged);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.radioButtonFloor);
			this.panel2.Controls.Add(this.radioButtonWall);
			this.panel2.Controls.Add(this.radioButtonArcWall);
			this.panel2.Name = "panel2";
			// 
			// radioButtonFloor
			// 
			resources.ApplyResources(this.radioButtonFloor, "radioButtonFloor");
			this.radioButtonFloor.Name = "radioButtonFloor";
			this.radioButtonFloor.TabStop = true;
			this.radioButtonFloor.CheckedChanged += new System.EventHandler(this.RadioButtonFloor_CheckedChanged);
			// 
			// radioButtonWall
			// 
			resources.ApplyResources(this.radioButtonWall, "radioButtonWall");
			this.radioButtonWall.Name = "radioButtonWall";
			this.radioButtonWall.TabStop = true;
			this.radioButtonWall.CheckedChanged += new System.EventHandler(this.RadioButtonWall_CheckedChanged);
			// 
			// radioButtonArcWall
			// 
			resources.ApplyResources(this.radioButtonArcWall, "radioButtonArcWall");
			this.radioButtonArcWall.Name = "radioButtonArcWall";
			this.radioButtonArcWall.TabStop = true;
			this.radioButtonArcWall.CheckedChanged += new System.EventHandler(this.RadioButtonArcWall_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonPoint);
			this.panel1.Controls.Add(this.radioButtonEntity);
			this.panel1.Name = "panel1";
			// 
			// height2TextBox
			// 
			resources.ApplyResources(this.height2TextBox, "height2TextBox");
			this.height2TextBox.Name = "height2TextBox";
			this.height2TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.height2TextBox.ValueChanged += new System.EventHandler(this.Height2TextBox_ValueChanged);
			// 
			// height1TextBox
			// 
			resources.ApplyResources(this.height1TextBox, "height1TextBox");
			this.height1TextBox.Name = "height1TextBox";
			this.height1TextBox.ValueType = ValleLia.Forms.Controls.ValueType.Distance;
			this.height1TextBox.ValueChanged += new System.EventHandler(this.Height1TextBox_ValueChanged);
			// 
			// floor2FlatComboBox
			// 
			resources.ApplyResources(this.floor2FlatComboBox, "floor2FlatComboBox");
			this.floor2FlatComboBox.ItemImageKeyArray = new string[0];
			this.floor2FlatComboBox.ItemWidth = 60;
			this.floor2FlatComboBox.Name = "floor2FlatComboBox";
			this.floor2FlatComboBox.SelectedChanged += new System.EventHandler(this.Floor2FlatComboBox_SelectedChanged);
			// 
			// floor1FlatComboBox
			// 
			resources.ApplyResources(this.floor1FlatComboBox, "floor1FlatComboBox");
			this.floor1FlatComboBox.ItemImageKeyArray = new string[0];
			this.floor1FlatComboBox.ItemWidth = 60;
			this.floor1FlatComboBox.Name = "floor1FlatComboBox";
			this.floor1FlatComboBox.SelectedChanged += new System.EventHandler(this.Floor1FlatComboBox_SelectedChanged);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Blue;
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.BackColor = System.Drawing.Color.Green;
			this.label2.Name = "label2";
			// 
			// checkBoxSemiFireProtect
			// 
			resources.ApplyResources(this.checkBoxSemiFireProtect, "checkBoxSemiFireProtect");
			this.checkBoxSemiFireProtect.Checked = true;
			this.checkBoxSemiFireProtect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSemiFireProtect.Name = "checkBoxSemiFireProtect";
			this.checkBoxSemiFireProtect.UseVisualStyleBackColor = true;
			this.checkBoxSemiFireProtect.CheckedChanged += new System.EventHandler(this.CheckBoxSemiFireProtect_CheckedChanged);
			// 
			// checkBoxFireProtect
			// 
			resources.ApplyResources(this.checkBoxFireProtect, "checkBoxFireProtect");
			this.checkBoxFireProtect.Checked = true;
			this.checkBoxFireProtect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxFireProtect.Name = "checkBoxFireProtect";
			this.checkBoxFireProtect.UseVisualStyleBackColor = true;
			this.checkBoxFireProtect.CheckedChanged += new System.EventHandler(this.CheckBoxFireProtect_CheckedChanged);
			// 
			// checkBoxDisplay
			// 
			resources.ApplyResources(this.checkBoxDisplay, "checkBoxDisplay");
			this.checkBoxDisplay.Checked = true;
			this.checkBoxDisplay.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxDisplay.Name = "checkBoxDisplay";
			this.checkBoxDisplay.UseVisualStyleBackColor = true;
			this.checkBoxDisplay.CheckedChanged += new System.EventHandler(this.CheckBoxDisplay_CheckedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.BackColor = System.Drawing.SystemColors.ControlText;
			this.label1.Name = "label1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.SystemColors.ControlText;
			this.label4.Name = "label4";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BackColor = System.Drawing.SystemColors.ControlText;
			this.label5.Name = "label5";
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.buttonSetting);
			this.panel3.Controls.Add(this.buttonFireCompartmentTypeList);
			this.panel3.Name = "panel3";
			// 
			// buttonSetting
			// 
			resources.ApplyResources(this.buttonSetting, "buttonSetting");
			this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
			this.buttonSetting.FlatStyle = false;
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.ShowImage = true;
			this.buttonSetting.ButtonClick += new System.EventHandler(this.ButtonSetting_ButtonClick);
			// 
			// buttonFireCompartmentTypeList
			// 
			resources.ApplyResources(this.buttonFireCompartmentTypeList, "buttonFireCompartmentTypeList");
			this.buttonFireCompartmentTypeList.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.buttonFireCompartmentTypeList.FlatStyle = false;
			this.buttonFireCompartmentTypeList.ItemImageKeyArray = new string[0];
			this.buttonFireCompartmentTypeList.ItemWidth = 220;
			this.buttonFireCompartmentTypeList.Name = "buttonFireCompartmentTypeList";
			this.buttonFireCompartmentTypeList.SelectedChanged += new System.EventHandler(this.ButtonFireCompartmentTypeList_SelectedChanged);
			// 
			// checkBoxDrawingToFloorHeight
			// 
			resources.ApplyResources(this.checkBoxDrawingToFloorHeight, "checkBoxDrawingToFloorHeight");
			this.checkBoxDrawingToFloorHeight.Checked = true;
			this.checkBoxDrawingToFloorHeight.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxDrawingToFloorHeight.Name = "checkBoxDrawingToFloorHeight";
			this.checkBoxDrawingToFloorHeight.CheckedChanged += new System.EventHandler(this.CheckBoxDrawingToFloorHeight_CheckedChanged);
			// 
			// FireCompartmentCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxDrawingToFloorHeight);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkBoxSemiFireProtect);
			this.Controls.Add(this.checkBoxFireProtect);
			this.Controls.Add(this.checkBoxDisplay);
			this.Controls.Add(this.height2TextBox);
			this.Controls.Add(this.height1TextBox);
			this.Controls.Add(this.floor2FlatComboBox);
			this.Controls.Add(this.floor1FlatComboBox);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "FireCompartmentCreateContextPanel";
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}


}
