/*
 * Provides the mode panel for the hidden-line command: three mutually exclusive buttons (Create,
 * Exchange, Release) plus a settings button. ProcessType reads whichever button is checked, and
 * setting it checks exactly one and raises RadioChanged on a main panel. A context copy linked by
 * InitContextPanel forwards its button clicks to the main panel, so the command hears one event
 * source. Unless the constructor was given an explicit mode, the mode is loaded from and saved to
 * Parameters under a fixed key.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	public class HiddenLinePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// None stands for no button being checked.
		/// </summary>
		public enum ProcessTypes
		{
			None,
			Create,
			Exchange,
			Release
		}

		private FlatButton settingButton;

		private FlatButton releaseButton;

		private FlatButton exchangeButton;

		private FlatButton createButton;

		private Container components;

		/// <summary>
		/// True when the constructor got an explicit mode; it then blocks AcquireParameters and
		/// UpdateParameters from loading or saving one.
		/// </summary>
		private bool manualProcessType;

		/// <summary>
		/// Set only on a context copy, where it points to the main panel that receives forwarded
		/// clicks.
		/// </summary>
		private HiddenLinePanel contextRibbon;
		#region Event handling properties

		/// <summary>
		/// RadioChanged
		/// </summary>
		private EventHandler radioChangedHandler;
		/// <summary>
		/// SettingClicked
		/// </summary>
		private EventHandler settingClickedHandler;
		#endregion // Event handling properties

		public event EventHandler RadioChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				radioChangedHandler = (EventHandler)System.Delegate.Combine(radioChangedHandler, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				radioChangedHandler = (EventHandler)System.Delegate.Remove(radioChangedHandler, value);
				GC.KeepAlive(this);
			}
		}
		[SpecialName]
		protected void raise_RadioChanged(object value0, EventArgs value1)
		{
			EventHandler eventHandler = radioChangedHandler;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}
		public event EventHandler SettingClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				settingClickedHandler = (EventHandler)System.Delegate.Combine(settingClickedHandler, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				settingClickedHandler = (EventHandler)System.Delegate.Remove(settingClickedHandler, value);
				GC.KeepAlive(this);
			}
		}
		[SpecialName]
		protected void raise_SettingClicked(object value0, EventArgs value1)
		{
			EventHandler eventHandler = settingClickedHandler;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}
		/// <summary>
		/// Buttons are checked in the order Create, Exchange, Release and the first checked wins.
		/// </summary>
		public ProcessTypes ProcessType
		{
			get
			{
				if (createButton.Checked)
				{
					GC.KeepAlive(this);
					return ProcessTypes.Create;
				}
				if (exchangeButton.Checked)
				{
					GC.KeepAlive(this);
					return ProcessTypes.Exchange;
				}
				if (releaseButton.Checked)
				{
					GC.KeepAlive(this);
					return ProcessTypes.Release;
				}
				return ProcessTypes.None;
			}
			// All buttons are unchecked first, so a None or unknown value leaves none checked. The
			// event fires on every set, even when the mode is unchanged, but never on a context
			// copy.
			set
			{
				createButton.Checked = false;
				exchangeButton.Checked = false;
				releaseButton.Checked = false;
				switch (value)
				{
				case ProcessTypes.Create:
					createButton.Checked = true;
					break;
				case ProcessTypes.Exchange:
					exchangeButton.Checked = true;
					break;
				default:
					if (value == ProcessTypes.Release)
					{
						releaseButton.Checked = true;
					}
					break;
				}
				if (contextRibbon == null)
				{
					raise_RadioChanged(this, null);
				}
			}
		}

		/// <summary>
		/// Components are disposed first, and base.Dispose(true) sits in finally so it still runs
		/// if that throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					DisposeComponents();
					return;
				}
				finally
				{
					base.Dispose(true);
				}
			}
			base.Dispose(false);
		}

		/// <summary>
		/// None becomes Create while manualProcessType stays false, so a saved mode can replace it
		/// later. If setup throws, the finally block disposes the half-built control.
		/// </summary>
		public HiddenLinePanel(ProcessTypes processType)
		{
			bool initialized = false;
			try
			{
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				Text = "Drawing method";
				if (processType == ProcessTypes.None)
				{
					ProcessType = ProcessTypes.Create;
					initialized = true;
					return;
				}
				ProcessType = processType;
				manualProcessType = true;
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
			var components = this.components;
			if (components != null)
			{
				components.Dispose();
			}
			GC.KeepAlive(this);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(HiddenLinePanel));
			this.settingButton = new FlatButton();
			this.releaseButton = new FlatButton();
			this.exchangeButton = new FlatButton();
			this.createButton = new FlatButton();
			base.SuspendLayout();
			resources.ApplyResources(this.settingButton, "settingButton");
			this.settingButton.ButtonImageKey = "Main.LocalSettings";
			this.settingButton.FlatStyle = false;
			this.settingButton.Name = "settingButton";
			this.settingButton.ShowImage = true;
			this.settingButton.ButtonClick += new EventHandler(this.SettingButton_ButtonClick);
			resources.ApplyResources(this.releaseButton, "releaseButton");
			this.releaseButton.ButtonImageKey = "WiringHiddenLineMarkRelease";
			this.releaseButton.LargeImage = true;
			this.releaseButton.Name = "releaseButton";
			this.releaseButton.ShowImage = true;
			this.releaseButton.Vertical = true;
			this.releaseButton.ButtonClick += new EventHandler(this.ReleaseButton_ButtonClick);
			resources.ApplyResources(this.exchangeButton, "exchangeButton");
			this.exchangeButton.ButtonImageKey = "WiringHiddenLineMarkExchange";
			this.exchangeButton.LargeImage = true;
			this.exchangeButton.Name = "exchangeButton";
			this.exchangeButton.ShowImage = true;
			this.exchangeButton.Vertical = true;
			this.exchangeButton.ButtonClick += new EventHandler(this.ExchangeButton_ButtonClick);
			resources.ApplyResources(this.createButton, "createButton");
			this.createButton.ButtonImageKey = "WiringHiddenLineMarkCreate";
			this.createButton.LargeImage = true;
			this.createButton.Name = "createButton";
			this.createButton.ShowImage = true;
			this.createButton.Vertical = true;
			this.createButton.ButtonClick += new EventHandler(this.CreateButton_ButtonClick);
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.settingButton);
			base.Controls.Add(this.releaseButton);
			base.Controls.Add(this.exchangeButton);
			base.Controls.Add(this.createButton);
			base.Name = "HiddenLinePanel";
			base.ResumeLayout(false);
		}

		public virtual void AcquireParameters()
		{
			if (!manualProcessType)
			{
				string name = "CmdPanel.Electric.HiddenLinePanel.ProcessType";
				// Falls back to Create when no mode has been stored.
				ProcessType = Parameters.GetEnum<ProcessTypes>(name, ProcessTypes.Create);
				GC.KeepAlive(this);
			}
		}

		public virtual void UpdateParameters()
		{
			if (!manualProcessType)
			{
				string name;
				name = "CmdPanel.Electric.HiddenLinePanel.ProcessType";
				// The mode is stored by its enum name, e.g. "Exchange", which GetEnum reads back.
				Parameters.set_String(name, ProcessType.ToString());
				GC.KeepAlive(this);
			}
		}

		public void InitContextPanel(HiddenLinePanel control)
		{
			// The mode is copied while contextRibbon is still null, and only then is the main
			// panel linked.
			ProcessType = control.ProcessType;
			contextRibbon = control;
		}

		private void ExchangeButton_ButtonClick(object sender, EventArgs e)
		{
			ProcessType = ProcessTypes.Exchange;
			if (contextRibbon != null)
			{
				// On a context copy the mode is pushed to the main panel, whose setter raises
				// RadioChanged for the command.
				contextRibbon.ProcessType = ProcessType;
			}
			GC.KeepAlive(this);
		}

		private void ReleaseButton_ButtonClick(object sender, EventArgs e)
		{
			ProcessType = ProcessTypes.Release;
			if (contextRibbon != null)
			{
				contextRibbon.ProcessType = ProcessType;
			}
			GC.KeepAlive(this);
		}

		private void CreateButton_ButtonClick(object sender, EventArgs e)
		{
			ProcessType = ProcessTypes.Create;
			if (contextRibbon != null)
			{
				contextRibbon.ProcessType = ProcessType;
			}
			GC.KeepAlive(this);
		}

		private void SettingButton_ButtonClick(object sender, EventArgs e)
		{
			if (contextRibbon != null)
			{
				// A context copy raises the main panel's SettingClicked, so the command's handler
				// subscribed there runs.
				contextRibbon.raise_SettingClicked(this, null);
				return;
			}
			raise_SettingClicked(this, null);
		}
	}
}
