/*
 * A context panel that edits a RotatePanel's settings live, along with the expand flag of a
 * SelectFacilityModePanel. The settings are the angle text, text lock, copy type and count, solo
 * rotation and design symbol mode. After construction and scaling, the caller runs InitPanel,
 * which copies in the current values, hides rows that do not apply and shrinks the panel. It
 * stores the two target panels last. Each change handler writes back to its target only when that
 * target is non-null. The centre-change and start-angle buttons raise their events, and the
 * rotate-by-line button forwards its click; each then closes the hosting form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Shading;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Commands.Parts;
using ValleLia.Forms.Controls;
using Message = System.Windows.Forms.Message;
using Point = System.Drawing.Point;
using ApplicationBase = ValleLia.Application;


namespace ValleLia.Commands.Common
	{
	/// <summary>
	/// RotateContextPanel の概要の説明です。
	/// </summary>
	public class RotateContextPanel : UserControl
		{

		public event EventHandler CenterChangeClick;
		protected void raise_CenterChangeClick( object value0, System.EventArgs value1 )
			{
			// Copying the delegate first means a handler removed between the check and the call
			// cannot cause a null invocation.
			EventHandler eh = this.CenterChangeClick;
			if( eh != null )
				eh( value0, value1 );
			}

		public event EventHandler StartAngleChangeClick;
		protected void raise_StartAngleChangeClick( object value0, System.EventArgs value1 )
			{
			EventHandler eh = this.StartAngleChangeClick;
			if( eh != null )
				eh( value0, value1 );
			}

		private ValleLia.Forms.Controls.FlatButton startChangeButton;
		private System.Windows.Forms.CheckBox selOnlyCheckBox;
		private ValleLia.Forms.Controls.FlatButton centerChangeButton;
		private System.Windows.Forms.CheckBox soloCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline angleComboBox;
		private System.Windows.Forms.CheckBox textLockCheckBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline countComboBox;
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.CheckBox designSymbolCheckBox;
		private ValleLia.Forms.Controls.FlatButton RotateByLineButton;

		private SizeF scaleFactor = new SizeF( 1f, 1f );
		/// <summary>
		/// Both stay null until the end of InitPanel, and until then the change handlers write
		/// nothing back.
		/// </summary>
		private RotatePanel rotatePanel;
		private SelectFacilityModePanel facilityModePanel;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// RotateContextPanel クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RotateContextPanel()
			{
			try
				{
				InitializeComponent();
				DpiHelper.SetupDefaultFont( this );
				ValueList list;
				String listName = "SmallAngle";
				// With no SmallAngle list, the angle box has no preset items, but a value can
				// still be typed.
				if( ( list = Application.ValueLists[ listName ] ) != null )
					angleComboBox.Items.AddRange( list.GetValueArray() );
				// Offers copy counts 1 through 9.
				for( int i = 1; i < 10; i++ )
					{
					countComboBox.Items.Add( i.ToString() );
					}
				// The image keys match the ItemImageKeyArray set in InitializeComponent, so each
				// item finds its image.
				flatComboBox.ImageList = ValleLia.Application.SmallImages.CreateImageList( 16, 16, new String[]{ "OnDivide", "OnExtend", } );
				}
			catch
				{
				Dispose();
				throw;
				}
			}

		protected override void ScaleControl( SizeF factor, BoundsSpecified specified ) 
			{ 
			base.ScaleControl( factor, specified ); 

			// Kept for InitPanel, which converts design-time pixel offsets to the current DPI. It
			// stays (1,1) until the first scaling pass, so standard DPI uses the design-time offset.
			scaleFactor = factor;
			} 

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if (components != null) 
					{
					components.Dispose();
					}

				}
			base.Dispose( disposing );
			}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
			{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RotateContextPanel));
			this.startChangeButton = new ValleLia.Forms.Controls.FlatButton();
			this.centerChangeButton = new ValleLia.Forms.Controls.FlatButton();
			this.selOnlyCheckBox = new System.Windows.Forms.CheckBox();
			this.soloCheckBox = new System.Windows.Forms.CheckBox();
			this.angleComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.textLockCheckBox = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.countComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.panel4 = new System.Windows.Forms.Panel();
			this.designSymbolCheckBox = new System.Windows.Forms.CheckBox();
			this.RotateByLineButton = new ValleLia.Forms.Controls.FlatButton();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// startChangeButton
			// 
			resources.ApplyResources(this.startChangeButton, "startChangeButton");
			this.startChangeButton.Name = "startChangeButton";
			this.startChangeButton.ButtonClick += new System.EventHandler(this.StartChangeButton_ButtonClick);
			// 
			// centerChangeButton
			// 
			resources.ApplyResources(this.centerChangeButton, "centerChangeButton");
			this.centerChangeButton.Name = "centerChangeButton";
			this.centerChangeButton.ButtonClick += new System.EventHandler(this.CenterChangeButton_ButtonClick);
			// 
			// selOnlyCheckBox
			// 
			resources.ApplyResources(this.selOnlyCheckBox, "selOnlyCheckBox");
			this.selOnlyCheckBox.Name = "selOnlyCheckBox";
			this.selOnlyCheckBox.UseVisualStyleBackColor = true;
			this.selOnlyCheckBox.CheckedChanged += new System.EventHandler(this.SelOnlyCheckBox_CheckedChanged);
			// 
			// soloCheckBox
			// 
			resources.ApplyResources(this.soloCheckBox, "soloCheckBox");
			this.soloCheckBox.Name = "soloCheckBox";
			this.soloCheckBox.UseVisualStyleBackColor = true;
			this.soloCheckBox.CheckedChanged += new System.EventHandler(this.SoloCheckBox_CheckedChanged);
			// 
			// angleComboBox
			// 
			resources.ApplyResources(this.angleComboBox, "angleComboBox");
			this.angleComboBox.DropDownMaximumHeight = 350;
			this.angleComboBox.MaxLength = 23;
			this.angleComboBox.Name = "angleComboBox";
			this.angleComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Force;
			this.angleComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Real;
			this.angleComboBox.TextChanged += new System.EventHandler(this.Angle_TextChanged);
			// 
			// textLockCheckBox
			// 
			resources.ApplyResources(this.textLockCheckBox, "textLockCheckBox");
			this.textLockCheckBox.Name = "textLockCheckBox";
			this.textLockCheckBox.UseVisualStyleBackColor = true;
			this.textLockCheckBox.CheckedChanged += new System.EventHandler(this.TextLockCheckBox_CheckedChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.soloCheckBox);
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.centerChangeButton);
			this.panel2.Controls.Add(this.startChangeButton);
			this.panel2.Name = "panel2";
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.selOnlyCheckBox);
			this.panel3.Name = "panel3";
			// 
			// countComboBox
			// 
			resources.ApplyResources(this.countComboBox, "countComboBox");
			this.countComboBox.DropDownMaximumHeight = 350;
			this.countComboBox.MaxLength = 11;
			this.countComboBox.Name = "countComboBox";
			this.countComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Force;
			this.countComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Byte;
			this.countComboBox.TextChanged += new System.EventHandler(this.countComboBox_TextChanged);
			// 
			// flatComboBox
			// 
			resources.ApplyResources(this.flatComboBox, "flatComboBox");
			this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.Extended;
			this.flatComboBox.FlatStyle = false;
			this.flatComboBox.ItemImageKeyArray = new String[] {
        "OnDivide",
        "OnExtend"};
			this.flatComboBox.ItemWidth = 60;
			this.flatComboBox.Name = "flatComboBox";
			this.flatComboBox.ShowImage = true;
			this.flatComboBox.SelectedChanged += new System.EventHandler(this.flatComboBox_SelectedChanged);
			// 
			// panel4
			// 
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.Controls.Add(this.designSymbolCheckBox);
			this.panel4.Name = "panel4";
			// 
			// designSymbolCheckBox
			// 
			resources.ApplyResources(this.designSymbolCheckBox, "designSymbolCheckBox");
			this.designSymbolCheckBox.Name = "designSymbolCheckBox";
			this.designSymbolCheckBox.UseVisualStyleBackColor = true;
			this.designSymbolCheckBox.CheckedChanged += new System.EventHandler(this.designSymbolCheckBox_CheckedChanged);
			// 
			// RotateByLineButton
			// 
			resources.ApplyResources(this.RotateByLineButton, "RotateByLineButton");
			this.RotateByLineButton.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.RotateByLineButton.FlatStyle = false;
			this.RotateByLineButton.Name = "RotateByLineButton";
			this.RotateByLineButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.RotateByLineButton.ButtonClick += new System.EventHandler(this.RotateByLineButton_ButtonClick);
			// 
			// RotateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.RotateByLineButton);
			this.Controls.Add(this.panel4);
			this.Controls.Add(this.flatComboBox);
			this.Controls.Add(this.countComboBox);
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.angleComboBox);
			this.Controls.Add(this.textLockCheckBox);
			this.Name = "RotateContextPanel";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			this.ResumeLayout(false);

			}
		#endregion

		/// <summary>
		/// Rows run from top to bottom as panel1, panel4, panel2, panel3. Hiding a row subtracts
		/// its height from the control and moves every row below it up. Each shift builds on the
		/// earlier ones, so the order of these blocks matters.
		/// </summary>
		public void InitPanel( RotatePanel rotatePanel, SelectFacilityModePanel facilityModePanel, bool tracker )
			{
			if( rotatePanel != null )
				{
				// This mirrors Angle_TextChanged, which disables the same button when typing first
				// switches the panel to input mode.
				if( rotatePanel.InputMode )
					{
					angleComboBox.Text = rotatePanel.AngleText;
					startChangeButton.Enabled = false;
					}
				textLockCheckBox.Checked = rotatePanel.TextLock;

				flatComboBox.Selected = rotatePanel.CopyType;
				countComboBox.ValueInteger = rotatePanel.CopyCount;
				
				if( !rotatePanel.CopyMode )
					{
					flatComboBox.Visible = false;
					countComboBox.Visible = false;
					// The 44 design-time pixels are scaled to the current DPI, for example a
					// factor of 1.5 gives 66 pixels.
					var diffHeight = (int)Calc.Round( this.scaleFactor.Height * 44 );
					// The angle box moves to the top, and the rotate-by-line button and text lock
					// are stacked beneath it in the space the copy controls used.
					angleComboBox.Location = new Point( 0, 0 );
					RotateByLineButton.Top =  angleComboBox.Bottom;
					textLockCheckBox.Top = RotateByLineButton.Bottom;
					this.Height = this.Height - diffHeight;
					panel1.Top = panel1.Top -  diffHeight;
					panel4.Top = panel4.Top - diffHeight;
					panel2.Top = panel2.Top - diffHeight ;
					panel3.Top = panel3.Top - diffHeight;
					}
				if( rotatePanel.SoloRotateVisible )
					soloCheckBox.Checked = rotatePanel.SoloRotate;
				else
					{
					// Only panel1 is hidden; the rows below it move up by its height.
					panel1.Visible = false;
					var panelHeight = panel1.Height;
					this.Height = this.Height - panelHeight;
					panel4.Top = panel4.Top - panel1.Height;
					panel2.Top = panel2.Top - panel1.Height;
					panel3.Top = panel3.Top - panel1.Height;
					}
				if( rotatePanel.DesignSymbolModeVisible )
					designSymbolCheckBox.Checked = rotatePanel.DesignSymbolMode;
				else
					{
					panel4.Visible = false;
					var panelHeight = panel4.Height;
					this.Height = this.Height - panelHeight;
					panel2.Top = panel2.Top - panel4.Height;
					panel3.Top = panel3.Top - panel4.Height;
					}
				RotateByLineButton.Enabled = rotatePanel.RotateByLineButtonEnabled;

				}
			if( facilityModePanel != null )
				selOnlyCheckBox.Checked = facilityModePanel.ExpandEntity;
			else
				{
				// panel3 is the bottom row, so hiding it only shrinks the control and nothing
				// needs to move.
				panel3.Visible = false;
				var panelHeight = panel3.Height;
				this.Height = this.Height - panelHeight;
				}
			if( !tracker )
				{
				panel2.Visible = false;
				var panelHeight = panel2.Height;
				this.Height = this.Height - panelHeight;
				panel3.Top = panel3.Top - panel2.Height;
				}

			// These are stored after the setup above, so handlers fired by those assignments find
			// null fields and send nothing back.
			this.rotatePanel = rotatePanel;
			this.facilityModePanel = facilityModePanel;
			}

		protected override Boolean ProcessCmdKey( ref Message msg, Keys keyData )
			{
			// Enter pressed anywhere inside the angle box runs the main form's Enter operation,
			// and returning true stops further handling of the key.
			if( keyData == Keys.Return&& angleComboBox.ContainsFocus )
				{
				String idString = "Cmd.Operation.Enter";
				ApplicationBase.MainForm.OnCommand( idString );
				return true;
				}
			return base.ProcessCmdKey( ref msg, keyData );

			}
		private void Angle_TextChanged( object sender, EventArgs e )
			{
			if( this.rotatePanel != null )
				{
				// The first edit switches RotatePanel into input mode and disables the start-angle
				// button; later edits only update the text.
				if( !this.rotatePanel.InputMode )
					{
					startChangeButton.Enabled = false;
					this.rotatePanel.AngleText = angleComboBox.Text;
					this.rotatePanel.InputMode = true;
					}
				else
					{
					this.rotatePanel.AngleText = angleComboBox.Text;
					}
				}
			}

		private void RotateByLineButton_ButtonClick( object sender, EventArgs e )
			{
			if( rotatePanel != null )
				{
				// The click is forwarded with this panel as sender, then the hosting form, if any,
				// is closed.
				rotatePanel.RotateByLineButton_ButtonClick( this, e );
				if( ParentForm != null )
					ParentForm.Close();
				}
			}
		private void SoloCheckBox_CheckedChanged( object sender, EventArgs e )
			{
			if( rotatePanel != null )
				rotatePanel.SoloRotate = soloCheckBox.Checked;

			}
		private void TextLockCheckBox_CheckedChanged( object sender, EventArgs e )
			{
			if( rotatePanel != null )
				rotatePanel.TextLock = textLockCheckBox.Checked;
			}
		private void CenterChangeButton_ButtonClick( object sender, EventArgs e )
			{
			// Subscribers run before the hosting form closes.
			raise_CenterChangeClick( this, e );
			if( ParentForm != null )
				ParentForm.Close();
			}
		private void StartChangeButton_ButtonClick( object sender, EventArgs e )
			{
			raise_StartAngleChangeClick( this, e );
			if( ParentForm != null )
				ParentForm.Close();
			}
		private void SelOnlyCheckBox_CheckedChanged( object sender, EventArgs e )
			{
			if( this.facilityModePanel != null )
				this.facilityModePanel.ExpandEntity = selOnlyCheckBox.Checked;
			}
		private void countComboBox_TextChanged( object sender, EventArgs e )
			{
			// This reads ValueInteger on every text change, including partly typed input.
			if( rotatePanel != null )
				rotatePanel.CopyCount = countComboBox.ValueInteger;
			}
		private void flatComboBox_SelectedChanged( object sender, EventArgs e )
			{
			if( rotatePanel != null )
				rotatePanel.CopyType = flatComboBox.Selected;
			}
		private void designSymbolCheckBox_CheckedChanged( object sender, EventArgs e )
			{
			if( rotatePanel != null )
				rotatePanel.DesignSymbolMode = designSymbolCheckBox.Checked;
			}
		}
	}
