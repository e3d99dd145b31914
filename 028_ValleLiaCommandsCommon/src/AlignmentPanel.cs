/*
 * A Windows Forms panel for choosing one of six alignment modes with image buttons, and whether
 * alignment is based on a point or on a bounding box, with two radio buttons. Each button's Tag
 * holds its AlignMode, so one shared click handler sets Mode, which checks only the matching
 * button. AcquireParameters and UpdateParameters load and store both settings in Parameters under
 * fixed keys. After InitContextPanel, clicks and radio changes here are copied onto the linked
 * panel, and CheckChanged tells listeners of changes.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities;

namespace ValleLia.Commands.Common
{
	public class AlignmentPanel : UserControl, ICommandChildPanel
	{
		private FlatButton alignmentTopButton;
		private FlatButton alignmentVerticalCentersButton;
		private FlatButton alignmentBottomButton;
		private FlatButton alignmentRightButton;
		private FlatButton alignmentHorizontalCenterButton;
		private FlatButton alignmentLeftButton;
		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.Container components = null;

		#region メンバ変数
		public enum AlignMode
		{
			Top,
			VerticalCenters,
			Bottom,
			Left,
			HorizontalCenter,
			Right
		}
		public AlignMode aliginmentMode;
		private GroupBox groupBox1;
		private ValleLia.Forms.Controls.RadioButton boundingBoxRadioButton;
		private ValleLia.Forms.Controls.RadioButton baseRadioButton;
		private PictureBox pictureBox1;
		public AlignmentPanel contextRibbon;
		#endregion
		#region コンストラクタ
		public AlignmentPanel()
		{
			// The Tags must be set after InitializeComponent creates the buttons, and the click
			// handler unboxes each Tag as AlignMode, so every button wired to it needs one.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			base.Text = "揃え";
			alignmentTopButton.Tag = AlignMode.Top;
			alignmentVerticalCentersButton.Tag = AlignMode.VerticalCenters;
			alignmentBottomButton.Tag = AlignMode.Bottom;

			alignmentLeftButton.Tag = AlignMode.Left;
			alignmentHorizontalCenterButton.Tag = AlignMode.HorizontalCenter;
			alignmentRightButton.Tag = AlignMode.Right;
		}
		#endregion
		#region メッセージ マップ
		#region Windows フォーム デザイナで生成されたコード
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlignmentPanel));
			this.alignmentTopButton = new FlatButton();
			this.alignmentVerticalCentersButton = new FlatButton();
			this.alignmentBottomButton = new FlatButton();
			this.alignmentRightButton = new FlatButton();
			this.alignmentHorizontalCenterButton = new FlatButton();
			this.alignmentLeftButton = new FlatButton();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.boundingBoxRadioButton = new ValleLia.Forms.Controls.RadioButton();
			this.baseRadioButton = new ValleLia.Forms.Controls.RadioButton();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// alignmentTopButton
			// 
			resources.ApplyResources(this.alignmentTopButton, "alignmentTopButton");
			this.alignmentTopButton.ButtonImageKey = "Cmd.Common.Alignment.Top";
			this.alignmentTopButton.Name = "alignmentTopButton";
			this.alignmentTopButton.ShowImage = true;
			this.alignmentTopButton.CheckedChange += new System.EventHandler(this.alignmentButton_CheckedChange);
			this.alignmentTopButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// alignmentVerticalCentersButton
			// 
			resources.ApplyResources(this.alignmentVerticalCentersButton, "alignmentVerticalCentersButton");
			this.alignmentVerticalCentersButton.ButtonImageKey = "Cmd.Common.Alignment.Vertical";
			this.alignmentVerticalCentersButton.Name = "alignmentVerticalCentersButton";
			this.alignmentVerticalCentersButton.ShowImage = true;
			this.alignmentVerticalCentersButton.CheckedChange += new System.EventHandler(this.alignmentButton_CheckedChange);
			this.alignmentVerticalCentersButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// alignmentBottomButton
			// 
			resources.ApplyResources(this.alignmentBottomButton, "alignmentBottomButton");
			this.alignmentBottomButton.ButtonImageKey = "Cmd.Common.Alignment.Bottom";
			this.alignmentBottomButton.Name = "alignmentBottomButton";
			this.alignmentBottomButton.ShowImage = true;
			this.alignmentBottomButton.CheckedChange += new System.EventHandler(this.alignmentButton_CheckedChange);
			this.alignmentBottomButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// alignmentRightButton
			// 
			resources.ApplyResources(this.alignmentRightButton, "alignmentRightButton");
			this.alignmentRightButton.ButtonImageKey = "Cmd.Common.Alignment.Right";
			this.alignmentRightButton.Name = "alignmentRightButton";
			this.alignmentRightButton.ShowImage = true;
			this.alignmentRightButton.CheckedChange += new System.EventHandler(this.alignmentButton_CheckedChange);
			this.alignmentRightButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// alignmentHorizontalCenterButton
			// 
			resources.ApplyResources(this.alignmentHorizontalCenterButton, "alignmentHorizontalCenterButton");
			this.alignmentHorizontalCenterButton.ButtonImageKey = "Cmd.Common.Alignment.Horizontal";
			this.alignmentHorizontalCenterButton.Name = "alignmentHorizontalCenterButton";
			this.alignmentHorizontalCenterButton.ShowImage = true;
			this.alignmentHorizontalCenterButton.CheckedChange += new System.EventHandler(this.alignmentButton_CheckedChange);
			this.alignmentHorizontalCenterButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// alignmentLeftButton
			// 
			resources.ApplyResources(this.alignmentLeftButton, "alignmentLeftButton");
			this.alignmentLeftButton.ButtonImageKey = "Cmd.Common.Alignment.Left";
			this.alignmentLeftButton.Name = "alignmentLeftButton";
			this.alignmentLeftButton.ShowImage = true;
			this.alignmentLeftButton.CheckedChange += new System.EventHandler(this.radioButton_CheckedChanged);
			this.alignmentLeftButton.ButtonClick += new System.EventHandler(this.alignmentButton_ButtonClick);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.boundingBoxRadioButton);
			this.groupBox1.Controls.Add(this.baseRadioButton);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// boundingBoxRadioButton
			// 
			resources.ApplyResources(this.boundingBoxRadioButton, "boundingBoxRadioButton");
			this.boundingBoxRadioButton.Name = "boundingBoxRadioButton";
			this.boundingBoxRadioButton.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// baseRadioButton
			// 
			resources.ApplyResources(this.baseRadioButton, "baseRadioButton");
			this.baseRadioButton.Name = "baseRadioButton";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// AlignmentPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.alignmentRightButton);
			this.Controls.Add(this.alignmentHorizontalCenterButton);
			this.Controls.Add(this.alignmentLeftButton);
			this.Controls.Add(this.alignmentBottomButton);
			this.Controls.Add(this.alignmentVerticalCentersButton);
			this.Controls.Add(this.alignmentTopButton);
			this.Name = "AlignmentPanel";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary> 使用されているリソースに後処理を実行します。 </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				try
				{
					if ( components != null )
						components.Dispose();
				}
				finally
				{
					// The finally block makes sure base.Dispose still runs if disposing the
					// components throws.
					base.Dispose(disposing);
				}
				return;
			}
			base.Dispose(disposing);
		}
		public event EventHandler CheckChanged;
		public bool BasedOnPoint
		{
			get
			{
				// The getter reads only baseRadioButton, while the setter writes both radios so
				// they stay opposite.
				return baseRadioButton.Checked;
			}
			set
			{
				baseRadioButton.Checked = value;
				boundingBoxRadioButton.Checked = !value;
			}
		}
		public AlignMode Mode
		{
			get
			{
				return aliginmentMode;
			}
			set
			{
				aliginmentMode = value;
				// Clearing all six buttons first leaves exactly one checked for a defined
				// AlignMode value; a value outside the enum leaves none checked.
				alignmentTopButton.Checked = false;
				alignmentVerticalCentersButton.Checked = false;
				alignmentBottomButton.Checked = false;
				alignmentLeftButton.Checked = false;
				alignmentHorizontalCenterButton.Checked = false;
				alignmentRightButton.Checked = false;

				switch (aliginmentMode)
				{
					case AlignMode.Top:
						alignmentTopButton.Checked = true;
						break;
					case AlignMode.VerticalCenters:
						alignmentVerticalCentersButton.Checked = true;
						break;
					case AlignMode.Bottom:
						alignmentBottomButton.Checked = true;
						break;
					case AlignMode.Left:
						alignmentLeftButton.Checked = true;
						break;
					case AlignMode.HorizontalCenter:
						alignmentHorizontalCenterButton.Checked = true;
						break;
					case AlignMode.Right:
						alignmentRightButton.Checked = true;
						break;
				}
			}
		}
		public virtual void AcquireParameters()
		{
			string keyWord = "AliginmentPanel.BasedOnPoint";
			// true and AlignMode.Left are passed as fallbacks, and assigning through the
			// properties also updates the controls.
			BasedOnPoint = Parameters.GetBoolean(keyWord, true);

			keyWord = "AliginmentPanel.Mode";
			Mode = Parameters.GetEnum<AlignMode>(keyWord, AlignMode.Left);
		}
		public virtual void UpdateParameters()
		{
			string keyWord = "AliginmentPanel.BasedOnPoint";
			Parameters.SetValue(keyWord, BasedOnPoint);

			keyWord = "AliginmentPanel.Mode";
			Parameters.SetValue(keyWord, Mode);
		}
		public void InitContextPanel(AlignmentPanel control)
		{
			// State is copied before contextRibbon is assigned, so change handlers fired by these
			// setters don't write back onto the source panel.
			BasedOnPoint = control.BasedOnPoint;
			Mode = control.Mode;
			this.SuspendLayout();
			// Sizes are given in logical units and scaled with DpiHelper.ToDevice, so 200 by 136
			// grows to match a higher DPI.
			this.Size =  DpiHelper.ToDevice(new System.Drawing.Size(200, 136));
			pictureBox1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(0, 66));
			pictureBox1.Size = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Size(200, 1));
			groupBox1.Location = ValleLia.Application.DpiHelper.ToDevice(new System.Drawing.Point(1, 70));
			this.ResumeLayout(false);
			this.contextRibbon = control;
		}
		public void radioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( contextRibbon != null )
			{
				// Keeps the linked panel's radio choice in step with this one.
				contextRibbon.BasedOnPoint = BasedOnPoint;
			}
			CheckChanged?.Invoke(this, e);
		}
		#endregion
		#region イベント
		public void alignmentButton_ButtonClick(object sender, EventArgs e)
		{
			FlatButton button = sender as FlatButton;
			// A sender without an AlignMode Tag throws here.
			Mode = (AlignMode)button.Tag;
			if ( contextRibbon != null )
			{
				contextRibbon.Mode = Mode;
			}
		}
		public void alignmentButton_CheckedChange(object sender, EventArgs e)
		{
			// Only a button turning on raises CheckChanged, so the clearing pass in the Mode
			// setter raises no event for each button it unchecks.
			if ( (sender as FlatButton).Checked )
				CheckChanged?.Invoke(this, e);
		}
		#endregion
	}
}
