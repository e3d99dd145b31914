using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public class PointArrayImportPanel : UserControl, ICommandChildPanel
	{
		private CheckBox absoluteCheckBox;

		private RadioButton pointsRadioButton;

		private RadioButton polylineRadioButton;

		private CheckBox isClosedCheckBox;

		private Container components;

		private PointArrayImportPanel contextRibbon;

		private bool isOnePointMode;

		private EventHandler AbsoluteChangedEvent;

		private EventHandler ParamChangedEvent;

		public event EventHandler AbsoluteChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.AbsoluteChangedEvent = (EventHandler)Delegate.Combine(this.AbsoluteChangedEvent, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.AbsoluteChangedEvent = (EventHandler)Delegate.Remove(this.AbsoluteChangedEvent, value);
				GC.KeepAlive(this);
			}
		}

		protected void raise_AbsoluteChanged(object value0, EventArgs value1)
		{
			EventHandler absoluteChangedEvent = this.AbsoluteChangedEvent;
			if (absoluteChangedEvent != null)
			{
				absoluteChangedEvent(value0, value1);
			}
		}

		public event EventHandler ParamChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ParamChangedEvent = (EventHandler)Delegate.Combine(this.ParamChangedEvent, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ParamChangedEvent = (EventHandler)Delegate.Remove(this.ParamChangedEvent, value);
				GC.KeepAlive(this);
			}
		}

		protected void raise_ParamChanged(object value0, EventArgs value1)
		{
			EventHandler paramChangedEvent = this.ParamChangedEvent;
			if (paramChangedEvent != null)
			{
				paramChangedEvent(value0, value1);
			}
		}

		public PointArrayImportPanel()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont((ContainerControl)this);
				base.Text = "貼り付け方法";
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

		private void ReleaseComponents()
		{
			Container container = this.components;
			if (container != null)
			{
				((IDisposable)container).Dispose();
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
				return;
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PointArrayImportPanel));
			this.absoluteCheckBox = new CheckBox();
			this.pointsRadioButton = new RadioButton();
			this.polylineRadioButton = new RadioButton();
			this.isClosedCheckBox = new CheckBox();
			this.SuspendLayout();
			componentResourceManager.ApplyResources(this.absoluteCheckBox, "absoluteCheckBox");
			this.absoluteCheckBox.Name = "absoluteCheckBox";
			this.absoluteCheckBox.UseVisualStyleBackColor = true;
			this.absoluteCheckBox.CheckedChanged += new EventHandler(this.AbsoluteCheckBox_CheckedChanged);
			componentResourceManager.ApplyResources(this.pointsRadioButton, "pointsRadioButton");
			this.pointsRadioButton.Name = "pointsRadioButton";
			this.pointsRadioButton.TabStop = true;
			this.pointsRadioButton.UseVisualStyleBackColor = true;
			this.pointsRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			componentResourceManager.ApplyResources(this.polylineRadioButton, "polylineRadioButton");
			this.polylineRadioButton.Name = "polylineRadioButton";
			this.polylineRadioButton.TabStop = true;
			this.polylineRadioButton.UseVisualStyleBackColor = true;
			this.polylineRadioButton.CheckedChanged += new EventHandler(this.RadioButton_CheckedChanged);
			componentResourceManager.ApplyResources(this.isClosedCheckBox, "isClosedCheckBox");
			this.isClosedCheckBox.Name = "isClosedCheckBox";
			this.isClosedCheckBox.UseVisualStyleBackColor = true;
			this.isClosedCheckBox.CheckedChanged += new EventHandler(this.IsClosedCheckBox_CheckedChanged);
			componentResourceManager.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.isClosedCheckBox);
			this.Controls.Add(this.polylineRadioButton);
			this.Controls.Add(this.pointsRadioButton);
			this.Controls.Add(this.absoluteCheckBox);
			this.Name = "PointArrayImportPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public virtual void AcquireParameters()
		{
			bool boolean = Parameters.GetBoolean("CmdPanel.General.PointArrayImportPanel.IsPolyline", false);
			this.IsPolyline = boolean;
			boolean = Parameters.GetBoolean("CmdPanel.General.PointArrayImportPanel.IsClosed", false);
			this.IsClosed = boolean;
			boolean = Parameters.GetBoolean("CmdPanel.General.PointArrayImportPanel.IsAbsolute", false);
			this.IsAbsolute = boolean;
			GC.KeepAlive(this);
		}

		public void InitContextPanel(PointArrayImportPanel control)
		{
			this.IsPolyline = control.IsPolyline;
			this.IsClosed = control.IsClosed;
			this.IsAbsolute = control.IsAbsolute;
			this.contextRibbon = control;
		}

		public bool IsAbsolute
		{
			get
			{
				return this.absoluteCheckBox.Checked;
			}
			set
			{
				this.absoluteCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsClosed
		{
			get
			{
				return this.isClosedCheckBox.Checked;
			}
			set
			{
				this.isClosedCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool IsPolyline
		{
			get
			{
				return this.polylineRadioButton.Checked;
			}
			set
			{
				bool isPoints = !value;
				this.pointsRadioButton.Checked = isPoints;
				this.polylineRadioButton.Checked = value;
				GC.KeepAlive(this);
			}
		}

		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.isClosedCheckBox.Enabled = this.IsPolyline;
			if (this.contextRibbon == null)
			{
				this.raise_ParamChanged(this, null);
				return;
			}
			else
			{
				this.contextRibbon.IsPolyline = this.IsPolyline;
				return;
			}
		}

		public void SetOnePointMode()
		{
			this.IsPolyline = false;
			this.IsClosed = false;
			this.IsAbsolute = true;
			this.Enabled = false;
			this.isOnePointMode = true;
		}

		public virtual void UpdateParameters()
		{
			if(!this.isOnePointMode)
			{
				bool isPolyline = this.IsPolyline;
				Parameters.set_Boolean("CmdPanel.General.PointArrayImportPanel.IsPolyline", isPolyline);
				isPolyline = this.IsClosed;
				Parameters.set_Boolean("CmdPanel.General.PointArrayImportPanel.IsClosed", isPolyline);
				isPolyline = this.IsAbsolute;
				Parameters.set_Boolean("CmdPanel.General.PointArrayImportPanel.IsAbsolute", isPolyline);
				GC.KeepAlive(this);
			}
		}

		private void AbsoluteCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon == null)
			{
				this.raise_AbsoluteChanged(this, null);
				return;
			}
			else
			{
				this.contextRibbon.IsAbsolute = this.IsAbsolute;
				return;
			}
		}

		private void IsClosedCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (this.contextRibbon == null)
			{
				this.raise_ParamChanged(this, null);
				return;
			}
			else
			{
				this.contextRibbon.IsClosed = this.IsClosed;
				return;
			}
		}
	}
}
