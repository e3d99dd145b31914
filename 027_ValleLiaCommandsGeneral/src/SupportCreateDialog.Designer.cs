#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using Matrix = ValleLia.Math.Matrix;

namespace ValleLia.Commands.General
{
	partial class SupportCreateDialog : Form
	{
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportCreateDialog));
      this.splitContainer1 = new ValleLia.Forms.Controls.SplitContainer();
      this.listBoxFigures = new ValleLia.Forms.Controls.FlatButtonListBox();
      this.splitContainer1_2 = new ValleLia.Forms.Controls.SplitContainer();
      this.pictureBoxCenter = new System.Windows.Forms.PictureBox();
      this.tabControlPreview = new System.Windows.Forms.TabControl();
      this.tabPagePreview = new System.Windows.Forms.TabPage();
      this.checkBoxHidden = new System.Windows.Forms.CheckBox();
      this.splitContainer2 = new ValleLia.Forms.Controls.SplitContainer();
      this.comboBoxWithHeadlinePith = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.pictureBoxImg1 = new System.Windows.Forms.PictureBox();
      this.buttonRotateReset = new System.Windows.Forms.Button();
      this.buttonRotateR1 = new ValleLia.Forms.Controls.FlatButton();
      this.buttonRotateR = new ValleLia.Forms.Controls.FlatButton();
      this.buttonRotateL1 = new ValleLia.Forms.Controls.FlatButton();
      this.buttonRotateL = new ValleLia.Forms.Controls.FlatButton();
      this.buttonAxisB = new ValleLia.Forms.Controls.FlatButton();
      this.buttonAxisT = new ValleLia.Forms.Controls.FlatButton();
      this.buttonAxisR = new ValleLia.Forms.Controls.FlatButton();
      this.buttonAxisL = new ValleLia.Forms.Controls.FlatButton();
      this.pictureBox2 = new System.Windows.Forms.PictureBox();
      this.pictureBoxImg2 = new System.Windows.Forms.PictureBox();
      this.comboBoxView = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.tabPageParameter = new System.Windows.Forms.TabPage();
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.pictureBoxGuide = new System.Windows.Forms.PictureBox();
      this.tabControlMain = new System.Windows.Forms.TabControl();
      this.tabPage1 = new System.Windows.Forms.TabPage();
      this.tabPage2 = new System.Windows.Forms.TabPage();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.buttonMeasur = new ValleLia.Forms.Controls.FlatButton();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1_2)).BeginInit();
      this.splitContainer1_2.Panel1.SuspendLayout();
      this.splitContainer1_2.Panel2.SuspendLayout();
      this.splitContainer1_2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCenter)).BeginInit();
      this.tabControlPreview.SuspendLayout();
      this.tabPagePreview.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
      this.splitContainer2.Panel1.SuspendLayout();
      this.splitContainer2.Panel2.SuspendLayout();
      this.splitContainer2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
      this.tabPageParameter.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGuide)).BeginInit();
      this.tabControlMain.SuspendLayout();
      this.tabPage1.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainer1
      // 
      resources.ApplyResources(this.splitContainer1, "splitContainer1");
      this.splitContainer1.Name = "splitContainer1";
      // 
      // splitContainer1.Panel1
      // 
      resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
      this.splitContainer1.Panel1.Controls.Add(this.listBoxFigures);
      // 
      // splitContainer1.Panel2
      // 
      resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
      this.splitContainer1.Panel2.Controls.Add(this.splitContainer1_2);
      // 
      // listBoxFigures
      // 
      resources.ApplyResources(this.listBoxFigures, "listBoxFigures");
      this.listBoxFigures.Name = "listBoxFigures";
      this.listBoxFigures.SelectedIndexChanged += new System.EventHandler(this.listBoxFigures_SelectedIndexChanged);
      // 
      // splitContainer1_2
      // 
      resources.ApplyResources(this.splitContainer1_2, "splitContainer1_2");
      this.splitContainer1_2.Name = "splitContainer1_2";
      // 
      // splitContainer1_2.Panel1
      // 
      resources.ApplyResources(this.splitContainer1_2.Panel1, "splitContainer1_2.Panel1");
      this.splitContainer1_2.Panel1.Controls.Add(this.pictureBoxCenter);
      this.splitContainer1_2.Panel1.Resize += new System.EventHandler(this.splitContainer1_2_Panel1_Resize);
      // 
      // splitContainer1_2.Panel2
      // 
      resources.ApplyResources(this.splitContainer1_2.Panel2, "splitContainer1_2.Panel2");
      this.splitContainer1_2.Panel2.Controls.Add(this.tabControlPreview);
      // 
      // pictureBoxCenter
      // 
      resources.ApplyResources(this.pictureBoxCenter, "pictureBoxCenter");
      this.pictureBoxCenter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxCenter.Name = "pictureBoxCenter";
      this.pictureBoxCenter.TabStop = false;
      // 
      // tabControlPreview
      // 
      resources.ApplyResources(this.tabControlPreview, "tabControlPreview");
      this.tabControlPreview.Controls.Add(this.tabPagePreview);
      this.tabControlPreview.Controls.Add(this.tabPageParameter);
      this.tabControlPreview.Name = "tabControlPreview";
      this.tabControlPreview.SelectedIndex = 0;
      // 
      // tabPagePreview
      // 
      resources.ApplyResources(this.tabPagePreview, "tabPagePreview");
      this.tabPagePreview.Controls.Add(this.checkBoxHidden);
      this.tabPagePreview.Controls.Add(this.splitContainer2);
      this.tabPagePreview.Name = "tabPagePreview";
      this.tabPagePreview.UseVisualStyleBackColor = true;
      // 
      // checkBoxHidden
      // 
      resources.ApplyResources(this.checkBoxHidden, "checkBoxHidden");
      this.checkBoxHidden.Checked = true;
      this.checkBoxHidden.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkBoxHidden.Name = "checkBoxHidden";
      this.checkBoxHidden.UseVisualStyleBackColor = true;
      this.checkBoxHidden.CheckedChanged += new System.EventHandler(this.checkBoxHidden_CheckedChanged);
      // 
      // splitContainer2
      // 
      resources.ApplyResources(this.splitContainer2, "splitContainer2");
      this.splitContainer2.Name = "splitContainer2";
      // 
      // splitContainer2.Panel1
      // 
      resources.ApplyResources(this.splitContainer2.Panel1, "splitContainer2.Panel1");
      this.splitContainer2.Panel1.Controls.Add(this.comboBoxWithHeadlinePith);
      this.splitContainer2.Panel1.Controls.Add(this.pictureBoxImg1);
      this.splitContainer2.Panel1.Controls.Add(this.buttonRotateReset);
      this.splitContainer2.Panel1.Controls.Add(this.buttonRotateR1);
      this.splitContainer2.Panel1.Controls.Add(this.buttonRotateR);
      this.splitContainer2.Panel1.Controls.Add(this.buttonRotateL1);
      this.splitContainer2.Panel1.Controls.Add(this.buttonRotateL);
      this.splitContainer2.Panel1.Controls.Add(this.buttonAxisB);
      this.splitContainer2.Panel1.Controls.Add(this.buttonAxisT);
      this.splitContainer2.Panel1.Controls.Add(this.buttonAxisR);
      this.splitContainer2.Panel1.Controls.Add(this.buttonAxisL);
      this.splitContainer2.Panel1.Controls.Add(this.pictureBox2);
      // 
      // splitContainer2.Panel2
      // 
      resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
      this.splitContainer2.Panel2.Controls.Add(this.pictureBoxImg2);
      this.splitContainer2.Panel2.Controls.Add(this.comboBoxView);
      this.splitContainer2.Panel2.Controls.Add(this.pictureBox1);
      // 
      // comboBoxWithHeadlinePith
      // 
      resources.ApplyResources(this.comboBoxWithHeadlinePith, "comboBoxWithHeadlinePith");
      this.comboBoxWithHeadlinePith.Name = "comboBoxWithHeadlinePith";
      this.comboBoxWithHeadlinePith.ValueType = ValleLia.Forms.Controls.ValueType.Float;
      // 
      // pictureBoxImg1
      // 
      resources.ApplyResources(this.pictureBoxImg1, "pictureBoxImg1");
      this.pictureBoxImg1.BackColor = System.Drawing.Color.White;
      this.pictureBoxImg1.Name = "pictureBoxImg1";
      this.pictureBoxImg1.TabStop = false;
      this.pictureBoxImg1.SizeChanged += new System.EventHandler(this.pictureBoxImg1_SizeChanged);
      // 
      // buttonRotateReset
      // 
      resources.ApplyResources(this.buttonRotateReset, "buttonRotateReset");
      this.buttonRotateReset.Name = "buttonRotateReset";
      this.buttonRotateReset.UseVisualStyleBackColor = true;
      this.buttonRotateReset.Click += new System.EventHandler(this.buttonRotateReset_Click);
      // 
      // buttonRotateR1
      // 
      resources.ApplyResources(this.buttonRotateR1, "buttonRotateR1");
      this.buttonRotateR1.BackColor = System.Drawing.SystemColors.Control;
      this.buttonRotateR1.FlatStyle = false;
      this.buttonRotateR1.Name = "buttonRotateR1";
      this.buttonRotateR1.ShowImage = true;
      this.buttonRotateR1.ShowText = false;
      this.buttonRotateR1.ButtonClick += new System.EventHandler(this.buttonRotateR_ButtonClick);
      // 
      // buttonRotateR
      // 
      resources.ApplyResources(this.buttonRotateR, "buttonRotateR");
      this.buttonRotateR.BackColor = System.Drawing.SystemColors.Control;
      this.buttonRotateR.FlatStyle = false;
      this.buttonRotateR.Name = "buttonRotateR";
      this.buttonRotateR.ShowImage = true;
      this.buttonRotateR.ShowText = false;
      this.buttonRotateR.ButtonClick += new System.EventHandler(this.buttonRotateR_ButtonClick);
      // 
      // buttonRotateL1
      // 
      resources.ApplyResources(this.buttonRotateL1, "buttonRotateL1");
      this.buttonRotateL1.BackColor = System.Drawing.SystemColors.Control;
      this.buttonRotateL1.FlatStyle = false;
      this.buttonRotateL1.Name = "buttonRotateL1";
      this.buttonRotateL1.ShowImage = true;
      this.buttonRotateL1.ShowText = false;
      this.buttonRotateL1.ButtonClick += new System.EventHandler(this.buttonRotateL_ButtonClick);
      // 
      // buttonRotateL
      // 
      resources.ApplyResources(this.buttonRotateL, "buttonRotateL");
      this.buttonRotateL.BackColor = System.Drawing.SystemColors.Control;
      this.buttonRotateL.FlatStyle = false;
      this.buttonRotateL.Name = "buttonRotateL";
      this.buttonRotateL.ShowImage = true;
      this.buttonRotateL.ShowText = false;
      this.buttonRotateL.ButtonClick += new System.EventHandler(this.buttonRotateL_ButtonClick);
      // 
      // buttonAxisB
      // 
      resources.ApplyResources(this.buttonAxisB, "buttonAxisB");
      this.buttonAxisB.BackColor = System.Drawing.SystemColors.Control;
      this.buttonAxisB.FlatStyle = false;
      this.buttonAxisB.Name = "buttonAxisB";
      this.buttonAxisB.ShowImage = true;
      this.buttonAxisB.ShowText = false;
      this.buttonAxisB.ButtonClick += new System.EventHandler(this.buttonAxisB_ButtonClick);
      // 
      // buttonAxisT
      // 
      resources.ApplyResources(this.buttonAxisT, "buttonAxisT");
      this.buttonAxisT.BackColor = System.Drawing.SystemColors.Control;
      this.buttonAxisT.FlatStyle = false;
      this.buttonAxisT.Name = "buttonAxisT";
      this.buttonAxisT.ShowImage = true;
      this.buttonAxisT.ShowText = false;
      this.buttonAxisT.ButtonClick += new System.EventHandler(this.buttonAxisT_ButtonClick);
      // 
      // buttonAxisR
      // 
      resources.ApplyResources(this.buttonAxisR, "buttonAxisR");
      this.buttonAxisR.BackColor = System.Drawing.SystemColors.Control;
      this.buttonAxisR.FlatStyle = false;
      this.buttonAxisR.Name = "buttonAxisR";
      this.buttonAxisR.ShowImage = true;
      this.buttonAxisR.ShowText = false;
      this.buttonAxisR.ButtonClick += new System.EventHandler(this.buttonAxisR_ButtonClick);
      // 
      // buttonAxisL
      // 
      resources.ApplyResources(this.buttonAxisL, "buttonAxisL");
      this.buttonAxisL.BackColor = System.Drawing.SystemColors.Control;
      this.buttonAxisL.FlatStyle = false;
      this.buttonAxisL.Name = "buttonAxisL";
      this.buttonAxisL.ShowImage = true;
      this.buttonAxisL.ShowText = false;
      this.buttonAxisL.ButtonClick += new System.EventHandler(this.buttonAxisL_ButtonClick);
      // 
      // pictureBox2
      // 
      resources.ApplyResources(this.pictureBox2, "pictureBox2");
      this.pictureBox2.BackColor = System.Drawing.Color.White;
      this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBox2.Name = "pictureBox2";
      this.pictureBox2.TabStop = false;
      // 
      // pictureBoxImg2
      // 
      resources.ApplyResources(this.pictureBoxImg2, "pictureBoxImg2");
      this.pictureBoxImg2.BackColor = System.Drawing.Color.White;
      this.pictureBoxImg2.Name = "pictureBoxImg2";
      this.pictureBoxImg2.TabStop = false;
      this.pictureBoxImg2.SizeChanged += new System.EventHandler(this.pictureBoxImg2_SizeChanged);
      // 
      // comboBoxView
      // 
      resources.ApplyResources(this.comboBoxView, "comboBoxView");
      this.comboBoxView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxView.Name = "comboBoxView";
      this.comboBoxView.SelectedIndexChanged += new System.EventHandler(this.comboBoxView_SelectedIndexChanged);
      // 
      // pictureBox1
      // 
      resources.ApplyResources(this.pictureBox1, "pictureBox1");
      this.pictureBox1.BackColor = System.Drawing.Color.White;
      this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.TabStop = false;
      // 
      // tabPageParameter
      // 
      resources.ApplyResources(this.tabPageParameter, "tabPageParameter");
      this.tabPageParameter.Controls.Add(this.textBox1);
      this.tabPageParameter.Controls.Add(this.pictureBoxGuide);
      this.tabPageParameter.Name = "tabPageParameter";
      this.tabPageParameter.UseVisualStyleBackColor = true;
      this.tabPageParameter.Resize += new System.EventHandler(this.tabPageParameter_Resize);
      // 
      // textBox1
      // 
      resources.ApplyResources(this.textBox1, "textBox1");
      this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.textBox1.Name = "textBox1";
      this.textBox1.ReadOnly = true;
      this.textBox1.TabStop = false;
      // 
      // pictureBoxGuide
      // 
      resources.ApplyResources(this.pictureBoxGuide, "pictureBoxGuide");
      this.pictureBoxGuide.BackColor = System.Drawing.Color.White;
      this.pictureBoxGuide.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.pictureBoxGuide.Name = "pictureBoxGuide";
      this.pictureBoxGuide.TabStop = false;
      this.pictureBoxGuide.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBoxGuide_Paint);
      this.pictureBoxGuide.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxGuide_MouseDown);
      this.pictureBoxGuide.Resize += new System.EventHandler(this.pictureBoxGuide_Resize);
      // 
      // tabControlMain
      // 
      resources.ApplyResources(this.tabControlMain, "tabControlMain");
      this.tabControlMain.Controls.Add(this.tabPage1);
      this.tabControlMain.Controls.Add(this.tabPage2);
      this.tabControlMain.Name = "tabControlMain";
      this.tabControlMain.SelectedIndex = 0;
      this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
      // 
      // tabPage1
      // 
      resources.ApplyResources(this.tabPage1, "tabPage1");
      this.tabPage1.Controls.Add(this.splitContainer1);
      this.tabPage1.Name = "tabPage1";
      this.tabPage1.UseVisualStyleBackColor = true;
      // 
      // tabPage2
      // 
      resources.ApplyResources(this.tabPage2, "tabPage2");
      this.tabPage2.Name = "tabPage2";
      this.tabPage2.UseVisualStyleBackColor = true;
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonMeasur
      // 
      resources.ApplyResources(this.buttonMeasur, "buttonMeasur");
      this.buttonMeasur.ButtonImageKey = "Cmd.Drawing.Measure";
      this.buttonMeasur.FlatStyle = false;
      this.buttonMeasur.Name = "buttonMeasur";
      this.buttonMeasur.ShowImage = true;
      this.buttonMeasur.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomCenter;
      this.buttonMeasur.ButtonClick += new System.EventHandler(this.buttonMeasur_Click);
      // 
      // SupportCreateDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.buttonMeasur);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.tabControlMain);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SupportCreateDialog";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SupportCreateDialog_FormClosing);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SupportCreateDialog_FormClosed);
      this.Load += new System.EventHandler(this.SupportCreateDialog_Load);
      this.Shown += new System.EventHandler(this.SupportCreateDialog_Shown);
      this.Resize += new System.EventHandler(this.SupportCreateDialog_Resize);
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.splitContainer1_2.Panel1.ResumeLayout(false);
      this.splitContainer1_2.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1_2)).EndInit();
      this.splitContainer1_2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCenter)).EndInit();
      this.tabControlPreview.ResumeLayout(false);
      this.tabPagePreview.ResumeLayout(false);
      this.tabPagePreview.PerformLayout();
      this.splitContainer2.Panel1.ResumeLayout(false);
      this.splitContainer2.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
      this.splitContainer2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxImg2)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
      this.tabPageParameter.ResumeLayout(false);
      this.tabPageParameter.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBoxGuide)).EndInit();
      this.tabControlMain.ResumeLayout(false);
      this.tabPage1.ResumeLayout(false);
      this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabControl tabControlMain;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1;
		private ValleLia.Forms.Controls.FlatButtonListBox listBoxFigures;
		private ValleLia.Forms.Controls.SplitContainer splitContainer1_2;
		private System.Windows.Forms.TabControl tabControlPreview;
		private System.Windows.Forms.TabPage tabPagePreview;
		private System.Windows.Forms.TabPage tabPageParameter;
		private System.Windows.Forms.PictureBox pictureBoxCenter;
		private System.Windows.Forms.PictureBox pictureBoxGuide;
		private ValleLia.Forms.Controls.SplitContainer splitContainer2;
		private ValleLia.Forms.Controls.FlatButton buttonRotateR1;
		private ValleLia.Forms.Controls.FlatButton buttonRotateR;
		private ValleLia.Forms.Controls.FlatButton buttonRotateL1;
		private ValleLia.Forms.Controls.FlatButton buttonRotateL;
		private ValleLia.Forms.Controls.FlatButton buttonAxisB;
		private ValleLia.Forms.Controls.FlatButton buttonAxisT;
		private ValleLia.Forms.Controls.FlatButton buttonAxisR;
		private ValleLia.Forms.Controls.FlatButton buttonAxisL;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button buttonRotateReset;
		private System.Windows.Forms.CheckBox checkBoxHidden;
		private System.Windows.Forms.PictureBox pictureBoxImg1;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePith;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxView;
		private System.Windows.Forms.PictureBox pictureBoxImg2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.TabPage tabPage2;
		private ValleLia.Forms.Controls.FlatButton buttonMeasur;

		public const int tabCount = 2;

		Command cmdObj;
		ICommandChildPanel panelParameter;
		List<MenuItemInfo>[] listItems;
		int[] listSelectedIndexes;
		Graphics guideGraphics;
		string startCommandID;

		TabPage[] previewPages;

		public string CommandID
		{
			get
			{
				if (tabControlMain.SelectedIndex >= 0 &&
					listBoxFigures.SelectedIndex >= 0)
				{
					return listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].cmdID;
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					if (value == "TabPlate")
					{
						tabControlMain.SelectedIndex = 0;
						tabControlMain_SelectedIndexChanged(this, null);
					}
					else if (value == "TabCounter")
					{
						tabControlMain.SelectedIndex = 1;
						tabControlMain_SelectedIndexChanged(this, null);
					}
					else
					{
						for (int i = 0; i < listItems.Length; i++)
						{
							for (int j = 0; j < listItems[i].Count; j++)
							{
								if (listItems[i][j].cmdID == value)
								{
									tabControlMain.SelectedIndex = i;
									tabControlMain_SelectedIndexChanged(this, null);
									listBoxFigures.SelectedIndex = j;
								}
							}
						}
					}
				}
				else
				{
					listBoxFigures.SelectedIndex = 0;
				}
			}
		}

		public string CommandTitle
		{
			get
			{
				if (tabControlMain.SelectedIndex >= 0 &&
					listBoxFigures.SelectedIndex >= 0)
				{
					return listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].cmdTitle;
				}
				return null;
			}
		}

		[System.Runtime.CompilerServices.IndexerName("CommandPanel")]
		public ICommandChildPanel this[string cmdID]
		{
			get
			{
				for (int i = 0; i < listItems.Length; i++)
				{
					foreach (MenuItemInfo item in listItems[i])
					{
						if (item.cmdID == cmdID)
						{
							return item.cmdPanel;
						}
					}
				}
				return null;
			}
		}

		public int ProcessType
		{
			get
			{
				if (panelParameter is ICommandFigurePanel)
				{
					return ((ICommandFigurePanel)panelParameter).ProcessType;
				}
				return 0;
			}
		}

		public bool EnableRotate
		{
			get
			{
				if (tabControlMain.SelectedIndex >= 0 &&
					listBoxFigures.SelectedIndex >= 0)
				{
					return true;
				}
				return false;
			}
		}

		public bool PreviewHidden
		{
			get
			{
				return checkBoxHidden.Checked;
			}
			set
			{
				checkBoxHidden.Checked = value;
			}
		}

		public int PreviewDirection
		{
			get
			{
				return comboBoxView.SelectedIndex;
			}
			set
			{
				comboBoxView.SelectedIndex = value;
			}
		}

		public Matrix RotateMatrix
		{
			get
			{
				if (tabControlMain.SelectedIndex >= 0 &&
					listBoxFigures.SelectedIndex >= 0)
				{
					return listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].rotateMatrix;
				}
				return Matrix.Identity;
			}
			set
			{
				if (tabControlMain.SelectedIndex >= 0 &&
					listBoxFigures.SelectedIndex >= 0)
				{
					listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].rotateMatrix = value;
				}
			}
		}

		/// <summary>
		/// パラメータが変更された時に呼び出されます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void RadioChangedEvent(object sender, EventArgs e)
		{
			if (panelParameter != null)
			{
				ICommandFigurePanel parameterPanel = panelParameter as ICommandFigurePanel;

				MenuItemInfo menuItemInfo = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];

				textBox1.Text = "The light blue square point on the screen is a placement base point of the figures.  placement base point can be changed by clicking the circle point on the screen.";

				if (tabControlPreview.TabPages.Count < 2)
				{
					tabControlPreview.TabPages.Insert(0, previewPages[0]);
				}

				if (parameterPanel != null)
				{
					if (menuItemInfo.cmdGuide == null)
					{
						menuItemInfo.cmdGuide = Application.CreateFigure3DImage(menuItemInfo.cmdID);
					}
				}
				pictureBoxGuide.Image = menuItemInfo.cmdGuide;

				DrawPreviewImage(true, true);
				pictureBoxGuide.Invalidate();
			}
		}

		/// <summary>
		/// パラメータが変更された時に呼び出されます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void ParamChangedEvent(object sender, EventArgs e)
		{
			if (panelParameter != null)
			{
				SupportCreate command = cmdObj as SupportCreate;
				if (command != null)
				{
					// ダミーの座標を作成する
					SelectedPoint point = new SelectedPoint();
					ValleLia.Math.Point origin = new ValleLia.Math.Point(0.0, 0.0, 0.0);
					point.Point = origin;
					ValleLia.Math.Point direction = new ValleLia.Math.Point(1.0, 0.0, 0.0);
					point.Vector = direction;
					ValleLia.Math.Point normal = new ValleLia.Math.Point(0.0, 0.0, 1.0);
					point.Normal = normal;

					command.RotateMatrix = RotateMatrix;

					command.SelectCommand(CommandID, null);

					Matrix rotate = RotateMatrix;
					Matrix rot = Matrix.Identity * rotate;

					command.OnMovePoint(point);
					if (command.Entity != null)
					{
						command.OnLeavePoint();

						DrawPreviewImage(true, true);
					}
				}
			}
		}

		public void DrawPreviewImage(bool top_image, bool bottom_image)
		{
			if (EnableRotate)
			{
				SupportCreate command = cmdObj as SupportCreate;
				if (command != null)
				{
					// ダミーの座標を作成する
					SelectedPoint point = new SelectedPoint();
					ValleLia.Math.Point origin = new ValleLia.Math.Point(0.0, 0.0, 0.0);
					point.Point = origin;
					ValleLia.Math.Point direction = new ValleLia.Math.Point(1.0, 0.0, 0.0);
					point.Vector = direction;
					ValleLia.Math.Point normal = new ValleLia.Math.Point(0.0, 0.0, 1.0);
					point.Normal = normal;

					command.RotateMatrix = RotateMatrix;

					command.SelectCommand(CommandID, null);

					ICommandFigurePanel parameterPanel = panelParameter as ICommandFigurePanel;
					Matrix rotate = RotateMatrix;
					Matrix rot = Matrix.Identity * rotate;

					if (top_image == true)
					{
						// 入力装置上の値をチェックする
						StringCollection messageList = new StringCollection();
						if (parameterPanel != null &&
							parameterPanel.CheckParameters(messageList) == false)
						{
							pictureBoxImg1.Image = null;
						}
						else
						{
							command.OnMovePoint(point);
							ValleLia.Entities.Entity entity = command.Entity;
							if (entity != null)
							{
								ValleLia.Math.View view = new ValleLia.Math.View(0.0, 0.0, 0.0);
								Size size = new Size(pictureBoxImg1.Width, pictureBoxImg1.Height);
								Color back = pictureBoxImg1.BackColor;
								pictureBoxImg1.Image = cmdObj.CreatePreviewBitmap(
									entity, new PreviewBitmapArg { View = view, ViewScale = 0.0, BitmapSize = size, BackColor = back, Hidden = PreviewHidden, ShowBasepoint = false }, new PreviewBitmapEntityArg { Paint = true });
								command.OnLeavePoint();
							}
							else
							{
								return;
							}
						}
					}

					if (bottom_image == true)
					{
						// 入力装置上の値をチェックする
						StringCollection messageList = new StringCollection();
						if (parameterPanel != null &&
							parameterPanel.CheckParameters(messageList) == false)
						{
							pictureBoxImg2.Image = null;
						}
						else
						{
							command.OnMovePoint(point);
							ValleLia.Entities.Entity entity = command.Entity;
							if (entity != null)
							{
								ValleLia.Math.View view = new ValleLia.Math.View(0.0, 0.0, 0.0);
								switch (PreviewDirection)
								{
									case 0:
										view.Direction = 0.0;
										view.Elevation = 0.0;
										break;
									case 1:
										view.Direction = 0.0;
										view.Elevation = 90.0;
										break;
									case 2:
										view.Direction = 90.0;
										view.Elevation = 90.0;
										break;
									case 3:
										view.Direction = 270.0;
										view.Elevation = 90.0;
										break;
									case 4:
										view.Direction = 180.0;
										view.Elevation = 90.0;
										break;
									case 5:
										view.Direction = 0.0;
										view.Elevation = 180.0;
										break;
									case 6:
										view.Direction = 45.0;
										view.Elevation = 45.0;
										break;
									case 7:
										view.Direction = 315.0;
										view.Elevation = 45.0;
										break;
									case 8:
										view.Direction = 135.0;
										view.Elevation = 45.0;
										break;
									case 9:
										view.Direction = 225.0;
										view.Elevation = 45.0;
										break;
								}

								Size size = new Size(pictureBoxImg2.Width, pictureBoxImg2.Height);
								Color back = pictureBoxImg2.BackColor;
								pictureBoxImg2.Image = cmdObj.CreatePreviewBitmap(
									entity, new PreviewBitmapArg { View = view, ViewScale = 0.0, BitmapSize = size, BackColor = back, Hidden = PreviewHidden, ShowBasepoint = false }, new PreviewBitmapEntityArg { Paint = true });
								command.OnLeavePoint();
							}
						}
					}
				}
			}
		}

		public void SetPreviewPage()
		{
			tabControlPreview.SelectedIndex = 0;
		}

		public void SetGuidePage()
		{
			tabControlPreview.SelectedIndex = tabControlPreview.TabPages.Count - 1;
		}

		public string[] GetBasePointNames()
		{
			if (tabControlMain.SelectedIndex >= 0 &&
				listBoxFigures.SelectedIndex >= 0)
			{
				return listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex].basePointNames;
			}
			return null;
		}

		public class MenuItemInfo
		{
			public string cmdID;
			public string cmdTitle;
			public Image cmdImage;
			public Image cmdGuide;
			public ICommandChildPanel cmdPanel;
			public Matrix rotateMatrix = Matrix.Identity;
			public GuidePointInfo[] guidePointTable;
			public string[] basePointNames;

			public MenuItemInfo(
				string cmdID, string cmdTitle, ICommandChildPanel cmdPanel, string[] basePointNames, GuidePointInfo[] guidePointTable)
			{
				this.cmdID = cmdID;
				this.cmdTitle = cmdTitle;
				this.cmdImage = Application.LargeImages["Cmd.General.SupportCreate." + cmdID];
				this.cmdGuide = null;
				this.cmdPanel = cmdPanel;
				this.basePointNames = basePointNames;

				int count = guidePointTable.Length;
				this.guidePointTable = new GuidePointInfo[count];
				for (int i = 0; i < count; i++)
				{
					Point pt_t = Application.DpiHelper.ToDevice(guidePointTable[i].point_t);
					this.guidePointTable[i].point_t = pt_t;
					Point pt_b = Application.DpiHelper.ToDevice(guidePointTable[i].point_b);
					this.guidePointTable[i].point_b = pt_b;
				}
			}
		}

		public struct GuidePointInfo
		{
			public Point point_t;
			public Point point_b;
		}

		/// <summary>
		/// 本ダイアログの「サイズ変更」イベントを処理します。
		/// </summary>
		private void SupportCreateDialog_Resize(object sender, EventArgs e)
		{
			buttonCancel.Left = ClientSize.Width - buttonCancel.Width - Application.DpiHelper.ToDevice(9);
			buttonCancel.Top = ClientSize.Height - buttonCancel.Height - Application.DpiHelper.ToDevice(9);

			// OKボタン
			buttonOK.Left = buttonCancel.Left - buttonOK.Width - Application.DpiHelper.ToDevice(9);
			buttonOK.Top = ClientSize.Height - buttonOK.Height - Application.DpiHelper.ToDevice(9);

			// 図形タブ
			tabControlMain.Width = ClientSize.Width - tabControlMain.Left * 2;
			tabControlMain.Height = buttonOK.Top - tabControlMain.Top * 2;
		}

		/// <summary>
		/// 本ダイアログの「Load」イベントを処理します。
		/// </summary>
		private void SupportCreateDialog_Load(object sender, EventArgs e)
		{
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1_2.Dock = DockStyle.Fill;
			pictureBoxCenter.Dock = DockStyle.Fill;

			// 中空間
			Color defaultBackColor = Color.FromKnownColor(KnownColor.Control);
			pictureBoxCenter.BackColor = defaultBackColor;

			// 図形選択
			listBoxFigures.Dock = DockStyle.Fill;

			// プレビュー
			tabControlPreview.Dock = DockStyle.Fill;

			SupportCreateDialog_Resize(sender, e);

			tabPagePreview.Resize += new EventHandler(tabPagePreview_Resize);
			tabPagePreview_Resize(this, e);
		}

		/// <summary>
		/// 図形リストの「SelectedIndexChanged」イベントを処理します。
		/// </summary>
		private void listBoxFigures_SelectedIndexChanged(object sender, EventArgs e)
		{
			UserControl oldPanel = null;

			listSelectedIndexes[tabControlMain.SelectedIndex] = listBoxFigures.SelectedIndex;

			MenuItemInfo menuItemInfo = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];

			if (panelParameter != null)
			{
				panelParameter.UpdateParameters();
				oldPanel = panelParameter as UserControl;
			}

			panelParameter = menuItemInfo.cmdPanel;

			if (panelParameter != null)
			{
				UserControl panel = panelParameter as UserControl;
				panel.Left = Application.DpiHelper.ToDevice(6);
				panel.Top = Application.DpiHelper.ToDevice(6);
				panel.Width = splitContainer1_2.Panel1.Width - (panel.Left << 1);
				panel.Height = splitContainer1_2.Panel1.Height - (panel.Top << 1);

				pictureBoxCenter.Controls.Add(panel);

				if (oldPanel != null && oldPanel != panel)
				{
					pictureBoxCenter.Controls.Remove(oldPanel);
				}

				ICommandFigurePanel parameterPanel = panelParameter as ICommandFigurePanel;

				if (parameterPanel != null)
				{
					parameterPanel.ParamChanged -= new EventHandler(ParamChangedEvent);
				}

				panelParameter.AcquireParameters();

				if (parameterPanel != null)
				{
					if (menuItemInfo.cmdGuide == null)
					{
						menuItemInfo.cmdGuide = Application.CreateFigure3DImage(menuItemInfo.cmdID);
					}
				}

				pictureBoxGuide.Image = menuItemInfo.cmdGuide;
				if (pictureBoxGuide.Image != null)
				{
					if (pictureBoxGuide.Width >= pictureBoxGuide.Image.Width &&
						pictureBoxGuide.Height >= pictureBoxGuide.Image.Height)
					{
						pictureBoxGuide.SizeMode = PictureBoxSizeMode.CenterImage;
					}
					else
					{
						pictureBoxGuide.SizeMode = PictureBoxSizeMode.Zoom;
					}
				}

				if (parameterPanel != null)
				{
					parameterPanel.ParamChanged += new EventHandler(ParamChangedEvent);
				}

				textBox1.Text = "The light blue square point on the screen is a placement base point of the figures.  placement base point can be changed by clicking the circle point on the screen.";

				if (tabControlPreview.TabPages.Count < 2)
				{
					tabControlPreview.TabPages.Insert(0, previewPages[0]);
				}

				DrawPreviewImage(true, true);
				pictureBoxGuide.Invalidate();
			}
		}

		private void splitContainer1_2_Panel1_Resize(object sender, EventArgs e)
		{
			if (panelParameter != null)
			{
				UserControl panel = panelParameter as UserControl;
				panel.Width = splitContainer1_2.Panel1.Width - (panel.Left << 1);
				panel.Height = splitContainer1_2.Panel1.Height - (panel.Top << 1);
			}
		}

		private void pictureBoxGuide_Resize(object sender, EventArgs e)
		{
			if (pictureBoxGuide.Image != null)
			{
				if (pictureBoxGuide.Width >= pictureBoxGuide.Image.Width &&
					pictureBoxGuide.Height >= pictureBoxGuide.Image.Height)
				{
					pictureBoxGuide.SizeMode = PictureBoxSizeMode.CenterImage;
				}
				else
				{
					pictureBoxGuide.SizeMode = PictureBoxSizeMode.Zoom;
				}
			}
		}

		private void tabPagePreview_Resize(object sender, EventArgs e)
		{
			splitContainer2.Width = tabPagePreview.Width - Application.DpiHelper.ToDevice(6);
			splitContainer2.Height = tabPagePreview.Height - checkBoxHidden.Height - Application.DpiHelper.ToDevice(6);

			splitContainer2.Left = Application.DpiHelper.ToDevice(3);
			splitContainer2.Top = checkBoxHidden.Height + Application.DpiHelper.ToDevice(3);

			pictureBoxImg2.Width = splitContainer2.Panel2.Width - Application.DpiHelper.ToDevice(6);
			pictureBoxImg2.Height = splitContainer2.Panel2.Height - comboBoxView.Height - Application.DpiHelper.ToDevice(9);

			comboBoxView.Left = splitContainer2.Panel2.Width - comboBoxView.Width - Application.DpiHelper.ToDevice(3);
			comboBoxView.Top = splitContainer2.Panel2.Height - comboBoxView.Height - Application.DpiHelper.ToDevice(3);
		}

		private void tabPageParameter_Resize(object sender, EventArgs e)
		{
			pictureBoxGuide.Width = tabPageParameter.Width - Application.DpiHelper.ToDevice(6);
			pictureBoxGuide.Height = tabPageParameter.Height - textBox1.Height - Application.DpiHelper.ToDevice(10);

			pictureBoxGuide.Left = Application.DpiHelper.ToDevice(3);
			pictureBoxGuide.Top = Application.DpiHelper.ToDevice(3);
		}

		private void buttonAxisT_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationX(-angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void buttonAxisB_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationX(angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void buttonAxisL_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationY(-angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void buttonAxisR_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationY(angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void buttonRotateL_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationZ(-angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void buttonRotateR_ButtonClick(object sender, EventArgs e)
		{
			Select(true, true);
			double angle = comboBoxWithHeadlinePith.ValueDouble;

			Matrix rotate = RotateMatrix;
			Matrix tmp = Matrix.RotationZ(angle) * rotate;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void comboBoxView_SelectedIndexChanged(object sender, EventArgs e)
		{
			DrawPreviewImage(true, true);
		}

		private void pictureBoxImg1_SizeChanged(object sender, EventArgs e)
		{
			DrawPreviewImage(true, false);
		}

		private void pictureBoxImg2_SizeChanged(object sender, EventArgs e)
		{
			DrawPreviewImage(false, true);
		}

		private void checkBoxHidden_CheckedChanged(object sender, EventArgs e)
		{
			DrawPreviewImage(true, true);
		}

		/// <summary>
		/// 本ダイアログの「Shown」イベントを処理します。
		/// </summary>
		private void SupportCreateDialog_Shown(object sender, EventArgs e)
		{
			if (startCommandID == null ||
				(startCommandID != null && startCommandID.StartsWith("Tab")))
			{
				listBoxFigures.SelectedIndex = listSelectedIndexes[tabControlMain.SelectedIndex];
			}

			if (startCommandID != null)
			{
				CommandID = startCommandID;
				startCommandID = null;
			}
			else
			{
				tabControlMain.SelectedIndex = TabType.Plate;
			}

			DrawPreviewImage(true, true);
		}

		private void buttonRotateReset_Click(object sender, EventArgs e)
		{
			Select(true, true);

			// 軸回転行列（回転無し）を作成する
			Matrix tmp = Matrix.Identity;
			RotateMatrix = tmp;
			DrawPreviewImage(true, true);
		}

		private void pictureBoxGuide_MouseDown(object sender, MouseEventArgs e)
		{
			MenuItemInfo menuItemInfo = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];

			if (pictureBoxGuide.Image != null)
			{
				int base_no;
				double scale, scale_x, scale_y;
				int poffsetX, poffsetY;
				int view_width, view_height;

				scale = scale_x = scale_y = 1.0;
				if (pictureBoxGuide.Width <= pictureBoxGuide.Image.Width)
				{
					scale_x = pictureBoxGuide.Width / (double)pictureBoxGuide.Image.Width;
				}
				if (pictureBoxGuide.Height <= pictureBoxGuide.Image.Height)
				{
					scale_y = pictureBoxGuide.Height / (double)pictureBoxGuide.Image.Height;
				}

				if (scale_x <= scale_y)
				{
					scale = scale_x;
					scale_y = scale_x;
				}
				else
				{
					scale = scale_y;
					scale_x = scale_y;
				}

				view_width = (int)(pictureBoxGuide.Image.Width * scale);
				poffsetX = (pictureBoxGuide.Width - view_width) / 2;
				view_height = (int)(pictureBoxGuide.Image.Height * scale_y);
				poffsetY = (pictureBoxGuide.Height - view_height) / 2;

				MenuItemInfo menu_item_info = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];

				if (menu_item_info.guidePointTable != null)
				{
					// 当たり判定
					for (base_no = 0; base_no < menu_item_info.guidePointTable.Length; base_no++)
					{
						int pointX_t = (int)(menu_item_info.guidePointTable[base_no].point_t.X * scale),
						pointY_t = (int)(menu_item_info.guidePointTable[base_no].point_t.Y * scale_y),
						pointX_b = (int)(menu_item_info.guidePointTable[base_no].point_b.X * scale),
						pointY_b = (int)(menu_item_info.guidePointTable[base_no].point_b.Y * scale_y);

						if (pointX_t > (e.X - poffsetX) - Application.DpiHelper.ToDevice(5) &&
								pointX_t < (e.X - poffsetX) + Application.DpiHelper.ToDevice(5) &&
								pointY_t > (e.Y - poffsetY) - Application.DpiHelper.ToDevice(5) &&
								pointY_t < (e.Y - poffsetY) + Application.DpiHelper.ToDevice(5))
						{
							break;
						}
						if (pointX_b > (e.X - poffsetX) - Application.DpiHelper.ToDevice(5) &&
						pointX_b < (e.X - poffsetX) + Application.DpiHelper.ToDevice(5) &&
						pointY_b > (e.Y - poffsetY) - Application.DpiHelper.ToDevice(5) &&
						pointY_b < (e.Y - poffsetY) + Application.DpiHelper.ToDevice(5))
						{
							break;
						}
					}

					if (base_no != menu_item_info.guidePointTable.Length)
					{
						ICommandFigurePanel commandFigurePanel = panelParameter as ICommandFigurePanel;
						if (commandFigurePanel != null)
						{
							commandFigurePanel.ArrBasePosition = base_no;
						}
						pictureBoxGuide.Invalidate();
					}
				}
			}
		}

		private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
		{
			tabControlMain.TabPages[tabControlMain.SelectedIndex].Controls.Add(splitContainer1);

			listBoxFigures.Items.Clear();
			foreach (MenuItemInfo info in listItems[tabControlMain.SelectedIndex])
			{
				listBoxFigures.AddItem(info.cmdImage, info.cmdTitle);
			}
			listBoxFigures.SelectedIndex = listSelectedIndexes[tabControlMain.SelectedIndex];
		}


		/// <summary>
		/// ガイド画像の「Paint」イベントを処理します。
		/// </summary>
		private void pictureBoxGuide_Paint(object sender, PaintEventArgs e)
		{
			if (tabControlMain.SelectedIndex >= 0 &&
				listBoxFigures.SelectedIndex >= 0)
			{
				MenuItemInfo menuItemInfo = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];
				if (pictureBoxGuide.Image != null)
				{
					int base_no;
					double scale, scale_x, scale_y;
					int poffsetX, poffsetY;
					int view_width, view_height;

					scale = scale_x = scale_y = 1.0;
					if (pictureBoxGuide.Width <= pictureBoxGuide.Image.Width)
					{
						scale_x = pictureBoxGuide.Width / (double)pictureBoxGuide.Image.Width;
					}
					if (pictureBoxGuide.Height <= pictureBoxGuide.Image.Height)
					{
						scale_y = pictureBoxGuide.Height / (double)pictureBoxGuide.Image.Height;
					}

					if (scale_x <= scale_y)
					{
						scale = scale_x;
						scale_y = scale_x;
					}
					else
					{
						scale = scale_y;
						scale_x = scale_y;
					}

					view_width = (int)(pictureBoxGuide.Image.Width * scale);
					poffsetX = (pictureBoxGuide.Width - view_width) / 2;
					view_height = (int)(pictureBoxGuide.Image.Height * scale_y);
					poffsetY = (pictureBoxGuide.Height - view_height) / 2;

					MenuItemInfo menu_item_info = listItems[tabControlMain.SelectedIndex][listBoxFigures.SelectedIndex];

					if (menu_item_info.guidePointTable != null)
					{
						ICommandFigurePanel commandFigurePanel = panelParameter as ICommandFigurePanel;
						if (commandFigurePanel != null)
						{
							Point point_last_t = new Point(0, 0);
							Point point_last_b = new Point(0, 0);

							for (base_no = 0; base_no < menu_item_info.guidePointTable.Length; base_no++)
							{
								int pointX_t = (int)(menu_item_info.guidePointTable[base_no].point_t.X * scale),
								pointY_t = (int)(menu_item_info.guidePointTable[base_no].point_t.Y * scale_y),
								pointX_b = (int)(menu_item_info.guidePointTable[base_no].point_b.X * scale),
								pointY_b = (int)(menu_item_info.guidePointTable[base_no].point_b.Y * scale_y);

								Pen p = new Pen(Color.Black);

								if (commandFigurePanel.ArrBasePosition == base_no)
								{
									Rectangle rect1 = new Rectangle(poffsetX + pointX_t - Application.DpiHelper.ToDevice(5), poffsetY + pointY_t - Application.DpiHelper.ToDevice(5), Application.DpiHelper.ToDevice(8), Application.DpiHelper.ToDevice(8));
									e.Graphics.FillRectangle(Brushes.LightSkyBlue, rect1);
									Rectangle rect2 = new Rectangle(poffsetX + pointX_t - Application.DpiHelper.ToDevice(5), poffsetY + pointY_t - Application.DpiHelper.ToDevice(5), Application.DpiHelper.ToDevice(8), Application.DpiHelper.ToDevice(8));
									e.Graphics.DrawRectangle(p, rect2);
									point_last_t.X = pointX_t;
									point_last_t.Y = pointY_t;

									Rectangle rect11 = new Rectangle(poffsetX + pointX_b - Application.DpiHelper.ToDevice(5), poffsetY + pointY_b - Application.DpiHelper.ToDevice(5), Application.DpiHelper.ToDevice(8), Application.DpiHelper.ToDevice(8));
									e.Graphics.FillRectangle(Brushes.LightSkyBlue, rect11);
									Rectangle rect12 = new Rectangle(poffsetX + pointX_b - Application.DpiHelper.ToDevice(5), poffsetY + pointY_b - Application.DpiHelper.ToDevice(5), Application.DpiHelper.ToDevice(8), Application.DpiHelper.ToDevice(8));
									e.Graphics.DrawRectangle(p, rect12);
									point_last_b.X = pointX_b;
									point_last_b.Y = pointY_b;
								}
								else
								{
									if (point_last_t.X != pointX_t || point_last_t.Y != pointY_t)
									{
										Rectangle rect_tmap = new Rectangle(pointX_t + poffsetX - Application.DpiHelper.ToDevice(4), pointY_t + poffsetY - Application.DpiHelper.ToDevice(4), Application.DpiHelper.ToDevice(6), Application.DpiHelper.ToDevice(6));
										e.Graphics.DrawEllipse(p, rect_tmap);
									}
									if (point_last_b.X != pointX_b || point_last_b.Y != pointY_b)
									{
										Rectangle rect_tmap = new Rectangle(pointX_b + poffsetX - Application.DpiHelper.ToDevice(4), pointY_b + poffsetY - Application.DpiHelper.ToDevice(4), Application.DpiHelper.ToDevice(6), Application.DpiHelper.ToDevice(6));
										e.Graphics.DrawEllipse(p, rect_tmap);
									}
								}
								p.Dispose();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 本ダイアログの「FormClosing」イベントを処理します。
		/// </summary>
		private void SupportCreateDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK)
			{
				if (panelParameter != null)
				{
					ICommandFigurePanel commandFigurePanel = panelParameter as ICommandFigurePanel;
					if (commandFigurePanel != null)
					{
						// 入力装置上の値をチェックする
						StringCollection messageList = new StringCollection();
						if (commandFigurePanel.CheckParameters(messageList) == false)
						{
							string message;
							message = "Unjust input value exists.";
							foreach (string str in messageList)
							{
								message += "\r\n・";
								message += str;
							}
							Application.MessageBox.ShowWarning(message, cmdObj.Name);
							e.Cancel = true;
						}
					}
				}

				if (!e.Cancel)
				{
					Select(true, true);
				}
			}
		}

		private void buttonMeasur_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Retry;
		}
	}
}

#pragma warning restore 1591
