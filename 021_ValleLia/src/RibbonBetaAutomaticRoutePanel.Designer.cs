using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Forms;

namespace ValleLia
{
	public class RibbonBetaAutomaticRoutePanel : global::System.Windows.Forms.UserControl, global::ValleLia.Forms.IRibbonItemPanel
	{
		private global::ValleLia.Forms.Controls.CommandButton commandButtonAutomaticShaftRouteCreate;

		private global::ValleLia.Forms.Controls.CommandButton commandButtonAutomaticConnectionSmokeExhaustCreate;

		private global::System.ComponentModel.Container components;

		public RibbonBetaAutomaticRoutePanel()
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				Text = "自動作図";
				initialized = true;
			}
			finally
			{
				if (!initialized)
				{
					base.Dispose(true);
				}
			}
		}

		private void DisposeComponents()
		{
			global::System.ComponentModel.Container container = components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			commandButtonAutomaticShaftRouteCreate = new global::ValleLia.Forms.Controls.CommandButton();
			this.commandButtonAutomaticConnectionSmokeExhaustCreate = new global::ValleLia.Forms.Controls.CommandButton();
			this.SuspendLayout();
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).ButtonText = "竪管の 自動作図";
			((global::ValleLia.Forms.Controls.CommandButton)commandButtonAutomaticShaftRouteCreate).Command = "Cmd.Facility.AutomaticShaftRouteCreate";
			((global::System.Windows.Forms.Label)commandButtonAutomaticShaftRouteCreate).ImeMode = ImeMode.NoControl;
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).LargeImage = true;
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).Location = new global::System.Drawing.Point(0, 0);
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).Name = "commandButtonAutomaticShaftRouteCreate";
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).ShowImage = true;
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).Size = new global::System.Drawing.Size(80, 66);
			((global::ValleLia.Forms.Controls.FlatButton)commandButtonAutomaticShaftRouteCreate).Vertical = true;
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).ButtonImageKey = "Cmd.Facility.AutomaticConnectionCreate";
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).ButtonText = "排煙ルートの 自動作図";
			((global::ValleLia.Forms.Controls.CommandButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).Command = "Cmd.Facility.AutomaticConnectionSmokeExhaustCreate";
			((global::System.Windows.Forms.Label)this.commandButtonAutomaticConnectionSmokeExhaustCreate).ImeMode = ImeMode.NoControl;
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).LargeImage = true;
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).Location = new global::System.Drawing.Point(80, 0);
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).Name = "commandButtonAutomaticConnectionSmokeExhaustCreate";
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).ShowImage = true;
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).Size = new global::System.Drawing.Size(80, 66);
			((global::ValleLia.Forms.Controls.FlatButton)this.commandButtonAutomaticConnectionSmokeExhaustCreate).Vertical = true;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.commandButtonAutomaticConnectionSmokeExhaustCreate);
			base.Controls.Add(commandButtonAutomaticShaftRouteCreate);
			base.Name = "RibbonBetaAutomaticRoutePanel";
			base.Size = new System.Drawing.Size(160, 66);
			this.ResumeLayout(false);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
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

		public virtual void UpdateState([MarshalAs(UnmanagedType.U1)] bool stateChanged)
		{
			this.commandButtonAutomaticConnectionSmokeExhaustCreate.UpdateState();
			commandButtonAutomaticShaftRouteCreate.UpdateState();
			GC.KeepAlive(this);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			global::ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, this.ClientRectangle, BackColor);
			GC.KeepAlive(this);
		}
	}
}
