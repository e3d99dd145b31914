/*
 * A ribbon panel that holds two vertical large-image command buttons: one for the floor height
 * setting command and one for base line creation. The base line button is built but stays disabled
 * and hidden. The constructor builds the controls, applies the default DPI font, sets the caption
 * and fixes a DPI-scaled size. If any of those steps throws, the partly built control is disposed.
 * UpdateState forwards the refresh to each button, and the client area is painted with BackColor
 * in OnPaint rather than in the background pass.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia
{
	/// <summary>
	/// Architecture コンポーネントのホームリボン上のフロア パネル
	/// </summary>
	public class RibbonArchitectureFloorPanel : UserControl, ValleLia.Forms.IRibbonItemPanel
	{
		private ValleLia.Forms.Controls.CommandButton floorButton;
		private ValleLia.Forms.Controls.CommandButton ArchitectureBaseLineCreateButton;
		private System.ComponentModel.Container components;

		/// <summary>
		/// コンストラクター
		/// </summary>
		public RibbonArchitectureFloorPanel()
		{
			// Becomes true only after the last step of the try block, so an exception anywhere
			// earlier leaves it false and the finally block disposes the half-built control before
			// the exception propagates.
			bool creating = false;
			try
			{
				InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				this.Text = "フロア";
				
				this.ArchitectureBaseLineCreateButton.Enabled = false;
				this.ArchitectureBaseLineCreateButton.Visible = false;
				// Assigned after InitializeComponent, so this DPI-converted size takes precedence
				// over any size applied from resources.
				Size buttonSize = new Size(Application.DpiHelper.ToDevice(60), Application.DpiHelper.ToDevice(66));
				this.Size = buttonSize;
				GC.KeepAlive(this);
				creating = true;
			}
			finally
			{
				if (!creating)
					base.Dispose(true);
			}
		}

		private void FormDispose()
		{
			if (components != null)
				components.Dispose();
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonArchitectureFloorPanel));
			this.floorButton = new ValleLia.Forms.Controls.CommandButton();
			this.ArchitectureBaseLineCreateButton = new ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			// 
			// floorButton
			// 
			resources.ApplyResources(this.floorButton, "floorButton");
			this.floorButton.Command = "Cmd.Drawing.FloorHeightSetting";
			this.floorButton.LargeImage = true;
			this.floorButton.Name = "floorButton";
			this.floorButton.ShowImage = true;
			this.floorButton.Vertical = true;
			// 
			// ArchitectureBaseLineCreateButton
			// 
			resources.ApplyResources(this.ArchitectureBaseLineCreateButton, "ArchitectureBaseLineCreateButton");
			this.ArchitectureBaseLineCreateButton.Command = "Cmd.Drawing.ArchitectureBaseLineCreate";
			this.ArchitectureBaseLineCreateButton.LargeImage = true;
			this.ArchitectureBaseLineCreateButton.Name = "ArchitectureBaseLineCreateButton";
			this.ArchitectureBaseLineCreateButton.ShowImage = true;
			this.ArchitectureBaseLineCreateButton.Vertical = true;
			// 
			// RibbonArchitectureFloorPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.ArchitectureBaseLineCreateButton);
			this.Controls.Add(this.floorButton);
			this.Name = "RibbonArchitectureFloorPanel";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// stateChanged is not read; every call refreshes both buttons.
		/// </summary>
		public virtual void UpdateState(
			[MarshalAs(UnmanagedType.U1)]
			bool stateChanged
			)
		{

			floorButton.UpdateState();
			ArchitectureBaseLineCreateButton.UpdateState();
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Left empty to suppress the default background erase; OnPaint fills the whole client
		/// rectangle instead.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, this.BackColor);
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// When disposing is true, the owned components are released first, and the finally
			// block still runs base disposal even if that throws. When it is false, only the base
			// class cleans up.
			if (disposing)
			{
				try
				{
					FormDispose();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
	}
}
