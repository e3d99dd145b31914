/*
 * A fixed-size panel holding an explanatory label and a single command button that carries a
 * command string. The constructor builds the child controls and, if that fails, disposes the
 * partly built control before the exception leaves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;

namespace ValleLia.Drawing
{
	public class CatendaHubLoginPanel : System.Windows.Forms.UserControl
	{
		private ValleLia.Forms.Controls.CommandButton commandButton;

		private ValleLia.Forms.Controls.Label label1;

		private System.ComponentModel.Container components;

		public CatendaHubLoginPanel()
		{
			bool initialized = false;
			try
			{
				this.InitializeComponent();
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
			System.ComponentModel.Container container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The try/finally makes the base disposal run even when disposing the component
				// container throws.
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

		private void InitializeComponent()
		{
			this.commandButton = new ValleLia.Forms.Controls.CommandButton();
			this.label1 = new ValleLia.Forms.Controls.Label();
			this.SuspendLayout();
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).Anchor = AnchorStyles.None;
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).BackColor = System.Drawing.SystemColors.Menu;
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).ButtonImageKey = "CatendaHub";
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).ButtonText = "ログイン";
			this.commandButton.Command = "Main.CatendaHubLogin.AutoLaunch";
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).FlatStyle = false;
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).ImageOffset = 6;
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).Location = new System.Drawing.Point(150, 211);
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).Name = "commandButton";
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).ShowImage = true;
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).Size = new System.Drawing.Size(100, 33);
			((ValleLia.Forms.Controls.FlatButton)this.commandButton).TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.label1.Anchor = AnchorStyles.None;
			((System.Windows.Forms.Label)this.label1).AutoSize = true;
			((Control)this.label1).Location = new System.Drawing.Point(94, 165);
			((Control)this.label1).Name = "label1";
			((Control)this.label1).Size = new System.Drawing.Size(213, 36);
			((Control)this.label1).TabIndex = 2;
			((System.Windows.Forms.Label)this.label1).Text = "「Catenda Hub」にログインします。\r\n自動でブラウザが開きます。\r\nブラウザでログイン後、レブロに戻ってください。";
			this.AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Control;
			((System.Windows.Forms.UserControl)this).Controls.Add((Control)(object)this.label1);
			((System.Windows.Forms.UserControl)this).Controls.Add((Control)(object)this.commandButton);
			((Control)this).Name = "CatendaHubLoginPanel";
			((Control)this).Size = new System.Drawing.Size(400, 436);
			((System.Windows.Forms.UserControl)this).ResumeLayout(false);
			((System.Windows.Forms.UserControl)this).PerformLayout();
		}
	}
}
