/*
 * User control with one flat button whose click is re-raised as ButtonOpenClick, with the panel as
 * sender; SupportCreate subscribes it to reopen the part dialog.
 */
using ValleLia.Math;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace ValleLia.Commands.General
{
	public class SupportCreatePanel : UserControl
	{
		private Forms.Controls.FlatButton buttonOpenDlg;

		private IContainer components;

		private Bitmap imgNull;

		/// <summary>
		/// Backing delegate for ButtonOpenClick. Adding and removing handlers is synchronized on
		/// the instance.
		/// </summary>
		private EventHandler ls;

		public event EventHandler ButtonOpenClick
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.ls = (EventHandler)System.Delegate.Combine(this.ls, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.ls = (EventHandler)System.Delegate.Remove(this.ls, value);
			}
		}

		public string MsgText
		{
			set
			{
				this.buttonOpenDlg.ButtonText = value;
			}
		}

		/// <summary>
		/// A null image is replaced by a blank 32x32 bitmap, created on first need and cached, so
		/// the button never receives null.
		/// </summary>
		public Image ButtonImage
		{
			set
			{
				if (value == null)
				{
					if (this.imgNull == null)
					{
						this.imgNull = new Bitmap(32, 32);
					}
					value = this.imgNull;
				}
				this.buttonOpenDlg.Image = value;
			}
		}

		public string ButtonImageKey
		{
			set
			{
				this.buttonOpenDlg.ButtonImageKey = value;
			}
		}

		/// <summary>
		/// If initialization throws, the finally block disposes the partly built control before the
		/// exception leaves.
		/// </summary>
		public SupportCreatePanel()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				this.Text = "Change of parts";
				this.imgNull = null;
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
			IContainer iContainer = this.components;
			if (iContainer != null)
			{
				iContainer.Dispose();
			}
		}

		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SupportCreatePanel));
			this.buttonOpenDlg = new Forms.Controls.FlatButton();
			base.SuspendLayout();
			componentResourceManager.ApplyResources(this.buttonOpenDlg, "buttonOpenDlg");
			this.buttonOpenDlg.FlatStyle = false;
			this.buttonOpenDlg.LargeImage = true;
			this.buttonOpenDlg.Name = "buttonOpenDlg";
			this.buttonOpenDlg.ShowImage = true;
			this.buttonOpenDlg.Click += new EventHandler(this.buttonOpenDlg_Click);
			componentResourceManager.ApplyResources(this, "$this");
			base.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.buttonOpenDlg);
			base.Name = "SupportCreatePanel";
			base.ResumeLayout(false);
		}

		protected void raise_ButtonOpenClick(object value0, EventArgs value1)
		{
			EventHandler eventHandler = this.ls;
			if (eventHandler != null)
			{
				eventHandler(value0, value1);
			}
		}

		private void buttonOpenDlg_Click(object sender, EventArgs e)
		{
			// Handlers receive null event args, not EventArgs.Empty.
			this.raise_ButtonOpenClick(this, null);
		}

		/// <summary>
		/// The component container is disposed first, and the finally block makes sure base
		/// disposal still runs if that throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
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
