/*
 * A WinForms user control that shows four labelled color combo boxes and exposes each selection as
 * an int property. InitializeComponent creates the children, applies localized resources and sets
 * DPI auto-scaling, then the constructor applies the default font. If any of that throws, the
 * control disposes itself. Each property casts between int and the combo box's uint CGColor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
namespace ValleLia.Shading
{
	public class ViewSettingSkyGroundColorPanel : UserControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		private Label label4;
		private Label label3;
		private Label label2;
		private Label label1;
		private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBoxSkyRightAbove;
		private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBoxSky;
		private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBoxGround;
		private ValleLia.Forms.Controls.CGColorComboBox cgColorComboBoxGroundRightUnder;
		private Container components;
		public ViewSettingSkyGroundColorPanel()
		{
			// Stays false if InitializeComponent or the font setup throws, so the finally block
			// releases the partly built control before the exception leaves the constructor.
			bool constructed = false;
			try
			{
				this.InitializeComponent();

				// Dpi対応
				Application.DpiHelper.SetupDefaultFont(this);

				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}
		private void DisposeComponents()
		{
			Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			// Keeps this instance reachable until the container has been disposed.
			GC.KeepAlive(this);
		}
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ViewSettingSkyGroundColorPanel));
			this.label4 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this.label1 = new Label();
			this.cgColorComboBoxSkyRightAbove = new ValleLia.Forms.Controls.CGColorComboBox();
			this.cgColorComboBoxSky = new ValleLia.Forms.Controls.CGColorComboBox();
			this.cgColorComboBoxGround = new ValleLia.Forms.Controls.CGColorComboBox();
			this.cgColorComboBoxGroundRightUnder = new ValleLia.Forms.Controls.CGColorComboBox();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			componentResourceManager.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			componentResourceManager.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			componentResourceManager.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			componentResourceManager.ApplyResources(this.cgColorComboBoxSkyRightAbove, "cgColorComboBoxSkyRightAbove");
			this.cgColorComboBoxSkyRightAbove.ByLayer = false;
			this.cgColorComboBoxSkyRightAbove.CGColor = 0u;
			this.cgColorComboBoxSkyRightAbove.LayerCGColor = 0u;
			this.cgColorComboBoxSkyRightAbove.Name = "cgColorComboBoxSkyRightAbove";
			componentResourceManager.ApplyResources(this.cgColorComboBoxSky, "cgColorComboBoxSky");
			this.cgColorComboBoxSky.ByLayer = false;
			this.cgColorComboBoxSky.CGColor = 0u;
			this.cgColorComboBoxSky.LayerCGColor = 0u;
			this.cgColorComboBoxSky.Name = "cgColorComboBoxSky";
			componentResourceManager.ApplyResources(this.cgColorComboBoxGround, "cgColorComboBoxGround");
			this.cgColorComboBoxGround.ByLayer = false;
			this.cgColorComboBoxGround.CGColor = 0u;
			this.cgColorComboBoxGround.LayerCGColor = 0u;
			this.cgColorComboBoxGround.Name = "cgColorComboBoxGround";
			componentResourceManager.ApplyResources(this.cgColorComboBoxGroundRightUnder, "cgColorComboBoxGroundRightUnder");
			this.cgColorComboBoxGroundRightUnder.ByLayer = false;
			this.cgColorComboBoxGroundRightUnder.CGColor = 0u;
			this.cgColorComboBoxGroundRightUnder.LayerCGColor = 0u;
			this.cgColorComboBoxGroundRightUnder.Name = "cgColorComboBoxGroundRightUnder";
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.cgColorComboBoxGroundRightUnder);
			base.Controls.Add(this.cgColorComboBoxGround);
			base.Controls.Add(this.cgColorComboBoxSky);
			base.Controls.Add(this.cgColorComboBoxSkyRightAbove);
			base.Controls.Add(this.label4);
			base.Controls.Add(this.label3);
			base.Controls.Add(this.label2);
			base.Controls.Add(this.label1);
			base.Name = "ViewSettingSkyGroundColorPanel";
			base.ResumeLayout(false);
		}
		/// <summary>
		/// In the default unchecked context the cast keeps the bits: a CGColor of 0xFFFFFFFF reads
		/// as -1, and setting -1 stores 0xFFFFFFFF.
		/// </summary>
		public int SkyRightAbove
		{
			get
			{
				uint cgcolor = this.cgColorComboBoxSkyRightAbove.CGColor;
				GC.KeepAlive(this);
				return (int)cgcolor;
			}
			set
			{
				this.cgColorComboBoxSkyRightAbove.CGColor = (uint)value;
				GC.KeepAlive(this);
			}
		}
		public int Sky
		{
			get
			{
				uint cgcolor = this.cgColorComboBoxSky.CGColor;
				GC.KeepAlive(this);
				return (int)cgcolor;
			}
			set
			{
				this.cgColorComboBoxSky.CGColor = (uint)value;
				GC.KeepAlive(this);
			}
		}
		public int Ground
		{
			get
			{
				uint cgcolor = this.cgColorComboBoxGround.CGColor;
				GC.KeepAlive(this);
				return (int)cgcolor;
			}
			set
			{
				this.cgColorComboBoxGround.CGColor = (uint)value;
				GC.KeepAlive(this);
			}
		}
		public int GroundRightUnder
		{
			get
			{
				uint cgcolor = this.cgColorComboBoxGroundRightUnder.CGColor;
				GC.KeepAlive(this);
				return (int)cgcolor;
			}
			set
			{
				this.cgColorComboBoxGroundRightUnder.CGColor = (uint)value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Empty, so this panel adds nothing to Enter-key focus movement; it is virtual, so derived
		/// classes can supply entries.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
		}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Managed children are torn down only when disposing is true; a finalizer call passes false
			// and just reaches the base class.
			if (disposing)
			{
				// The finally block runs base disposal even if disposing the components throws.
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
