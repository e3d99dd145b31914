/*
 * Two user controls for a command panel. ElectricWireConnectHeightPanel shows up to six image
 * buttons, one per RouteConnectInfo passed to SetRouteConnectInfos; a button's number suffix is
 * its index into that array, so hovering raises TypeChanged and clicking raises EnterButton with
 * the matching info as sender rather than the button. ElectricWireConnectHeightSettingPanel holds
 * one Reverse check box whose state is loaded from and saved to application parameters. It can be
 * linked to a second instance through InitContextPanel so that changes made on one are forwarded
 * to the other.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Serialization;

using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Electric
{
	public class ElectricWireConnectHeightPanel : UserControl , ICommandChildPanel
	{
		/// <summary>
		/// Number of buttonType controls; info entries past index 5 get no button.
		/// </summary>
		public const Int32 PanelSize = 6;
		#region ÉãÅ[É^ÉäâEâ∫ÇÃï\é¶
		public event EventHandler TypeChanged;
		public event EventHandler EnterButton;
		#endregion


		#region ÉfÅ[É^ÉÅÉìÉo
		private FlatButton buttonType0;
		private PictureBox pictureBoxErr;
		private Label labelErr;
		private Label labelText;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by SetRouteConnectInfos; the indexer reads it by button number.
		/// </summary>
		private RouteConnectInfo[] routeConnectInfos = null;
		private FlatButton buttonType3;
		private FlatButton buttonType5;
		private FlatButton buttonType4;
		private FlatButton buttonType2;
		private FlatButton buttonType1;
		#endregion


		#region ÉRÉìÉXÉgÉâÉNÉ^
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public ElectricWireConnectHeightPanel()
		{
			//	Ç±ÇÃåƒÇ—èoÇµÇÕ Windows.Forms Ç≈ïKóvÇ≈Ç∑.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "Combination";

			String	errImagekey = @"Main.Exception";

			this.pictureBoxErr.Image = ValleLia.Application.LargeImages[errImagekey];

			// All six buttons get an 8-point font in buttonType1's family.
			buttonType0.Font = new Font(buttonType1.Font.FontFamily, 8);
			buttonType1.Font = new Font(buttonType1.Font.FontFamily, 8);
			buttonType2.Font = new Font(buttonType1.Font.FontFamily, 8);
			buttonType3.Font = new Font(buttonType1.Font.FontFamily, 8);
			buttonType4.Font = new Font(buttonType1.Font.FontFamily, 8);
			buttonType5.Font = new Font(buttonType1.Font.FontFamily, 8);
		}
		#endregion


		#region Dispose
	    #region Dispose
		protected override void Dispose(Boolean disposing)
		{
			try
			{
				// ÉäÉ\Å[ÉYÇÃåæå·. 
				if(disposing)
				{
					if(this.components != null)
					{
						this.components.Dispose();
					}
				}
			}
			finally
			{
				//	åpè≥êÊÇÃ Dispose() ÉÅÉ\ÉbÉhÇåƒÇ—èoÇµÇ‹Ç∑
				base.Dispose(disposing);
			}
		}
		#endregion
		#endregion


		#region ÉRÅ[ÉhÇ≈ê∂ê¨ÇµÇΩÉèÅ[ÉNÉyÅ[ÉXêÁåæÇ∑
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireConnectHeightPanel));
			this.buttonType0 = new ValleLia.Forms.Controls.FlatButton();
			this.pictureBoxErr = new System.Windows.Forms.PictureBox();
			this.labelErr = new System.Windows.Forms.Label();
			this.labelText = new System.Windows.Forms.Label();
			this.buttonType3 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonType5 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonType4 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonType2 = new ValleLia.Forms.Controls.FlatButton();
			this.buttonType1 = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxErr)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonType0
			// 
			resources.ApplyResources(this.buttonType0, "buttonType0");
			this.buttonType0.LargeImage = true;
			this.buttonType0.Name = "buttonType0";
			this.buttonType0.ShowImage = true;
			this.buttonType0.Vertical = true;
			this.buttonType0.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType0.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType0.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// pictureBoxErr
			// 
			resources.ApplyResources(this.pictureBoxErr, "pictureBoxErr");
			this.pictureBoxErr.Name = "pictureBoxErr";
			this.pictureBoxErr.TabStop = false;
			// 
			// labelErr
			// 
			resources.ApplyResources(this.labelErr, "labelErr");
			this.labelErr.Name = "labelErr";
			// 
			// labelText
			// 
			resources.ApplyResources(this.labelText, "labelText");
			this.labelText.Name = "labelText";
			// 
			// buttonType3
			// 
			resources.ApplyResources(this.buttonType3, "buttonType3");
			this.buttonType3.LargeImage = true;
			this.buttonType3.Name = "buttonType3";
			this.buttonType3.ShowImage = true;
			this.buttonType3.Vertical = true;
			this.buttonType3.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType3.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType3.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// buttonType5
			// 
			resources.ApplyResources(this.buttonType5, "buttonType5");
			this.buttonType5.LargeImage = true;
			this.buttonType5.Name = "buttonType5";
			this.buttonType5.ShowImage = true;
			this.buttonType5.Vertical = true;
			this.buttonType5.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType5.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType5.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// buttonType4
			// 
			resources.ApplyResources(this.buttonType4, "buttonType4");
			this.buttonType4.LargeImage = true;
			this.buttonType4.Name = "buttonType4";
			this.buttonType4.ShowImage = true;
			this.buttonType4.Vertical = true;
			this.buttonType4.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType4.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType4.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// buttonType2
			// 
			resources.ApplyResources(this.buttonType2, "buttonType2");
			this.buttonType2.LargeImage = true;
			this.buttonType2.Name = "buttonType2";
			this.buttonType2.ShowImage = true;
			this.buttonType2.Vertical = true;
			this.buttonType2.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType2.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType2.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// buttonType1
			// 
			resources.ApplyResources(this.buttonType1, "buttonType1");
			this.buttonType1.LargeImage = true;
			this.buttonType1.Name = "buttonType1";
			this.buttonType1.ShowImage = true;
			this.buttonType1.Vertical = true;
			this.buttonType1.ButtonClick += new System.EventHandler(this.ButtonType_ButtonClick);
			this.buttonType1.MouseEnter += new System.EventHandler(this.ButtonType_MouseEnter);
			this.buttonType1.MouseLeave += new System.EventHandler(this.ButtonType_MouseLeave);
			// 
			// ElectricWireConnectHeightPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonType3);
			this.Controls.Add(this.buttonType5);
			this.Controls.Add(this.buttonType4);
			this.Controls.Add(this.buttonType2);
			this.Controls.Add(this.buttonType1);
			this.Controls.Add(this.pictureBoxErr);
			this.Controls.Add(this.buttonType0);
			this.Controls.Add(this.labelText);
			this.Controls.Add(this.labelErr);
			this.Name = "ElectricWireConnectHeightPanel";
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxErr)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


		#region ÉRÅ[ÉãÉoÉbÉNÇÃëΩÇ¢ÉÅÉ\ÉbÉhÇã[Ç‡Ç§ÇÌ
		/// <summary>
		/// Maps an event sender to its info: "buttonType" is ten characters, so Substring(10) of
		/// "buttonType3" is "3" and the result is routeConnectInfos[3]. A sender that is not a
		/// FlatButton gives null.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RouteConnectInfo")]
		private RouteConnectInfo this[Object sender]
		{
			get
			{
				FlatButton	btn      = sender as FlatButton;
				RouteConnectInfo	rinfo = null;
				if(btn != null)
				{
					Int32	no = StringConvert.ToInt32(((Control)btn).Name.Substring(10));
					rinfo = this.routeConnectInfos[no];
				}
				return rinfo;
			}
		}


		public virtual void AcquireParameters()
		{
		}


		public virtual void UpdateParameters()
		{
		}
		#endregion


		#region RouteConnectInfoèÓïÒêﬂíË
		[SuppressMessage("Microsoft.Globalization", "CA1305")]
		[SuppressMessage("Microsoft.Performance", "CA1804")]
		[SuppressMessage("Microsoft.Design", "CA1031")]
		public void SetRouteConnectInfos(RouteConnectInfo[] infos)
		{
			String	toolTipText;

			// labelText starts visible and is hidden only once a button is shown, so with null or
			// all-null infos it stays up.
			this.routeConnectInfos = infos;
			this.labelText.Visible = true;

			Int32	count = 0;
			for(Int32 no = 0 ; no < PanelSize ; no ++)
			{
				RouteConnectInfo	rinfo = null;
				if(infos != null && infos.Length > no)
				{
					rinfo = infos[no];
				}

				// Buttons are found by the Name assigned in InitializeComponent; the no-th button
				// shows infos[no] and is hidden when that entry is missing or null.
				FlatButton	button = this.Controls["buttonType" + no] as FlatButton;
				if(button != null)
				{
					if(rinfo == null)
					{
						button.Visible = false;
					}
					else
					{
						count ++;
						//	FlatButtonÇÃâ°ïù.
						String	filekey = rinfo.GroupId + @"." +
										  rinfo.Shape   + @"." +
										  rinfo.Depth   + @"." +
										  rinfo.Type;

						if(!String.IsNullOrEmpty(rinfo.RackType))
						{
							filekey = filekey + (@"." + rinfo.RackType);
						}

						if(!String.IsNullOrEmpty(rinfo.HopperType))
						{
							filekey = filekey + (@"." + rinfo.HopperType);
						}

						if(!String.IsNullOrEmpty(rinfo.FlexType))
						{
							filekey = filekey + (@"." + rinfo.FlexType);
						}

						this.labelText.Visible  = false;
						button.Visible    = true;
						button.ButtonText = rinfo.BtnText;
						button.ButtonImageKey = @"RouteConnectPanel\" + filekey;
						toolTipText   = rinfo.Text;

						// With debug mode and the named debug switch on, an empty caption is
						// filled in and the tooltip gains the image key on a new line.
						if(ValleLia.Application.Debug && ValleLia.Application.get_Debug("結合コマンドのデバッグ"))
						{
							//	temp.
							if(String.IsNullOrEmpty(button.ButtonText))
							{
								// The debug fallback takes the third valvavan-separated part of the ID
								// and needs at least three parts.
								button.ButtonText = rinfo.ID.Split('.')[2];
							}
							toolTipText = toolTipText + ("\n" + filekey);
						}
						ValleLia.Application.ToolTip.Set(button, rinfo.Title, toolTipText, 0);
					}
				}
			}

			// Above 13 shown buttons, the panel width is split evenly among them and they are
			// placed left to right from x = 0.
			if(count > 13)
			{
				Int32	tx = this.Width / count;
				for(Int32 no = 0, bunX = 0 ; no < count ; no ++)
				{
					FlatButton	button = this.Controls["buttonType" + no] as FlatButton;
					if(button != null && button.Visible && button.Width != tx)
					{
						button.Location = new System.Drawing.Point(bunX, button.Location.Y);
						button.Width    = tx;
					}
					else
					{
						break;
					}
					bunX += tx;
				}
			}
			else
			{
				// Otherwise buttons are placed 70 device units apart from x = 0, each 70 wide, so
				// button 2 starts at 140 units before DPI scaling; the loop stops at the first
				// number with no button, a hidden button or one already that wide, leaving later
				// buttons where they are.
				for(Int32 no = 0 ; no < 13 ; no ++)
				{
					FlatButton	button = this.Controls["buttonType" + no] as FlatButton;
					if(button != null && button.Visible && button.Width != ValleLia.Application.DpiHelper.ToDevice(70))
					{
						button.Location = new System.Drawing.Point(ValleLia.Application.DpiHelper.ToDevice(70) * no, button.Location.Y);
						button.Width    = ValleLia.Application.DpiHelper.ToDevice(70);
					}
					else
					{
						break;
					}
				}
			}

			// An empty array shows the error icon and label and hides labelText; null hides the
			// error parts but leaves labelText as set above.
			if(infos != null && infos.Length == 0)
			{
				this.labelErr.Visible       = true;
				this.pictureBoxErr.Visible  = true;
				this.labelText.Visible      = false;
			}
			else
			{
				this.labelErr.Visible       = false;
				this.pictureBoxErr.Visible  = false;
			}
		}
		#endregion


		#region ÉCÉxÉìÉg
		[SuppressMessage("Microsoft.Design", "CA1062")]
		private void ButtonType_ButtonClick(Object sender, EventArgs e)
		{
			// Listeners receive the RouteConnectInfo as sender, not the button, and null
			// EventArgs.
			this.OnEnterButton(this[sender], null);
		}
		#endregion


		#region OnMouseLeave
		private void ButtonType_MouseLeave(Object sender, EventArgs e)
		{
			// Leaving any button raises TypeChanged with a null sender.
			this.OnTypeChanged(null, null);
		}
		#endregion


		#region OnMouseEnter
		[SuppressMessage("Microsoft.Design", "CA1062")]
		private void ButtonType_MouseEnter(Object sender, EventArgs e)
		{
			this.OnTypeChanged(this[sender], null);
		}
		#endregion


		#region ÉCÉxÉìÉgî≠âŒÉÅÉ\ÉbÉh
		protected void OnTypeChanged(Object sender, EventArgs e)
		{
			// Raised only when there are subscribers.
			if(this.TypeChanged != null)
			{
				this.TypeChanged(sender, e);
			}
		}


		protected void OnEnterButton(Object sender, EventArgs e)
		{
			if(this.EnterButton != null)
			{
				this.EnterButton(sender, e);
			}
		}
		#endregion
	}


	/// <summary>
	/// Holds the Reverse option. When linked to another panel through InitContextPanel, it forwards
	/// its check state there instead of raising its own ReverseChanged.
	/// </summary>
	public class ElectricWireConnectHeightSettingPanel : UserControl , ICommandChildPanel
	{
		#region ÉCÉxÉìÉg
		public event EventHandler ReverseChanged;
		#endregion


		#region ÉfÅ[É^ÉÅÉìÉo
		private System.Windows.Forms.CheckBox reverseCheckBox = null;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Panel this one mirrors into; null when standalone.
		/// </summary>
		private ElectricWireConnectHeightSettingPanel contextRibbon = null;
		/// <summary>
		/// False until AcquireParameters has loaded the stored value; ReverseChanged is raised only
		/// after that.
		/// </summary>
		private Boolean started;
		#endregion


		#region ÉvÉçÉpÉeÉB
		public Boolean Reverse
		{
			get
			{
				// Reads the live check-box state; nothing is cached.
				return this.reverseCheckBox.Checked;
			}
		}
		#endregion


		#region ÉRÉìÉXÉgÉâÉNÉ^
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public ElectricWireConnectHeightSettingPanel()
		{
			//	Ç±ÇÃåƒÇ—èoÇµÇÕ Windows.Forms Ç≈ïKóvÇ≈Ç∑.
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "Setting";
		}
		#endregion


		#region Dispose
	    #region Dispose
		protected override void Dispose(Boolean disposing)
		{
			try
			{
				// ÉäÉ\Å[ÉYÇÃåæå·. 
				if(disposing)
				{
					if(this.components != null)
					{
						this.components.Dispose();
					}
				}
			}
			finally
			{
				//	åpè≥êÊÇÃ Dispose() ÉÅÉ\ÉbÉhÇåƒÇ—èoÇµÇ‹Ç∑
				base.Dispose(disposing);
			}
		}
		#endregion
		#endregion


		#region ÉRÅ[ÉhÇ≈ê∂ê¨ÇµÇΩÉèÅ[ÉNÉyÅ[ÉXêÁåæÇ∑
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricWireConnectHeightSettingPanel));
			this.reverseCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// reverseCheckBox
			// 
			resources.ApplyResources(this.reverseCheckBox, "reverseCheckBox");
			this.reverseCheckBox.Name = "reverseCheckBox";
			this.reverseCheckBox.UseVisualStyleBackColor = true;
			this.reverseCheckBox.CheckedChanged += new System.EventHandler(this.ReverseCheckBox_CheckedChanged);
			// 
			// ElectricWireConnectHeightSettingPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.reverseCheckBox);
			this.Name = "ElectricWireConnectHeightSettingPanel";
			this.ResumeLayout(false);
		}
		#endregion


		#region ÉpÉâÉÅÅ[É^ì«Ç›èëÇ´
		public virtual void AcquireParameters()
		{
			// Same key as UpdateParameters; the value is false when nothing is stored.
			String	key  = @"CmdPanel.ElectricWireConnectHeightSettingPanel.Reverse";

			reverseCheckBox.Checked = ValleLia.Application.Parameters.GetBoolean(key, false);

			// Set after Checked is assigned so loading the stored value does not raise
			// ReverseChanged.
			started = true;
		}

		public virtual void UpdateParameters()
		{
			String	key;

			key  = @"CmdPanel.ElectricWireConnectHeightSettingPanel.Reverse";
			ValleLia.Application.Parameters.set_Boolean(key, this.reverseCheckBox.Checked);
		}
		#endregion


		#region ÉRÉìÉeÉLÉXÉgÉCÉxÉìÉg
		[SuppressMessage("Microsoft.Design", "CA1062")]
		public void InitContextPanel(ElectricWireConnectHeightSettingPanel panel)
		{
			// The state is copied before contextRibbon is assigned, so the CheckedChanged this may
			// fire does not write back into the source panel, and it raises ReverseChanged only if
			// this panel was already started.
			this.reverseCheckBox.Checked   = panel.reverseCheckBox.Checked;
			this.contextRibbon             = panel;
		}
		#endregion


		#region ÉvÉçÉpÉeÇB
		[SuppressMessage("Microsoft.Design", "CA1062")]
		private void ReverseCheckBox_CheckedChanged(Object sender, System.EventArgs e)
		{
			if(this.contextRibbon != null)
			{
				// Setting the other panel's box fires its own handler, which raises ReverseChanged
				// there if that panel is started and unlinked; this panel raises nothing itself.
				this.contextRibbon.reverseCheckBox.Checked = this.reverseCheckBox.Checked;
			}
			else
			{
				if(this.started)
				{
					if(this.ReverseChanged != null)
					{
						this.ReverseChanged(sender, e);
					}
				}
			}
		}
		#endregion
	}
}
