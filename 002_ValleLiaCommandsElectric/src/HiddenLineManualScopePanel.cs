/*
 * A WinForms panel with two radio buttons that choose whether the hidden-line operation applies in
 * a plane view or only in the current view. IsAllViewport and IsCurrentViewport set both buttons
 * at once, and the choice is loaded and stored under one boolean parameter key. When given a
 * HiddenLineManualPanel, it relabels its buttons on that panel's RadioChanged for Create or
 * Release, and drops the reference when that panel is disposed. A second instance linked by
 * InitContextPanel writes each change back into the original, and every change raises
 * ScopeChanged.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// HiddenLineManualScopePanel の概要の説明です。
	/// </summary>
	//. -----------------------------------------------------------------
	public class HiddenLineManualScopePanel : UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.RadioButton allViewRadioButton;
		private System.Windows.Forms.RadioButton currentViewRadioButton;

		/// <summary> 必要なデザイナ変数です。 </summary>
		private System.ComponentModel.Container components;

		//. -----------------------------------------------------------------
		public HiddenLineManualScopePanel( HiddenLineManualPanel hiddenLineManualPanel)
		{
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();

				//_
				ValleLia.Application.DpiHelper.SetupDefaultFont( this );

				//_
				Text = "Adaptation area";

				//_
				this.hiddenLineManualPanel = hiddenLineManualPanel;
				// A null panel is accepted; the buttons then keep the labels from the resources.
				if (hiddenLineManualPanel != null)
				{
					this.hiddenLineManualPanel.RadioChanged += new EventHandler(PanelRadioChangedHandler);
					// Lets the handler clear the stored reference once the mark panel is gone.
					this.hiddenLineManualPanel.Disposed += new EventHandler(PanelDisposedHandler);
				}
			}
			catch
			{
				base.Dispose( true );
				throw;
			}
			return;
		}

		//. -----------------------------------------------------------------
		/// <summary>
		///使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
					components?.Dispose();
			}
			finally
			{
				base.Dispose( disposing );
			}
			return;
		}

		#region コンポーネント デザイナで生成されたコード 

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。 
		/// このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HiddenLineManualScopePanel));
			this.allViewRadioButton = new System.Windows.Forms.RadioButton();
			this.currentViewRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// allViewRadioButton
			resources.ApplyResources(this.allViewRadioButton, "allViewRadioButton");
			this.allViewRadioButton.Name = "allViewRadioButton";
			this.allViewRadioButton.UseVisualStyleBackColor = true;
			this.allViewRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// currentViewRadioButton
			resources.ApplyResources(this.currentViewRadioButton, "currentViewRadioButton");
			this.currentViewRadioButton.Checked = true;
			this.currentViewRadioButton.Name = "currentViewRadioButton";
			this.currentViewRadioButton.TabStop = true;
			this.currentViewRadioButton.UseVisualStyleBackColor = true;
			// HiddenLineManualScopePanel
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.currentViewRadioButton);
			this.Controls.Add(this.allViewRadioButton);
			this.Name = "HiddenLineManualScopePanel";
			this.ResumeLayout(false);

		}
		#endregion

		//. -----------------------------------------------------------------
		public bool IsAllViewport
		{
			get
			{
				return (bool)this.allViewRadioButton.Checked;
			}
			set
			{
				this.allViewRadioButton.Checked = (bool)value;
				this.currentViewRadioButton.Checked = (bool)!value;
				return;
			}
		}

		//. -----------------------------------------------------------------
		public bool IsCurrentViewport
		{
			get
			{
				return (bool)this.currentViewRadioButton.Checked;
			}
			set
			{
				this.currentViewRadioButton.Checked = (bool)value;
				this.allViewRadioButton.Checked = (bool)!value;
				return;
			}
		}

		//. -----------------------------------------------------------------
		public event System.EventHandler ScopeChanged;

		//. -----------------------------------------------------------------
		public virtual void AcquireParameters()
		{
			// With false as the fallback, a missing key selects the current-view button.
			this.IsAllViewport = ValleLia.Application.Parameters
				.GetBoolean( "Cmd.Electric.HiddenLineManualScopePanel.IsAllViewport", false);
			return;
		}

		//. -----------------------------------------------------------------
		public virtual void UpdateParameters()
		{
			ValleLia.Application.Parameters.set_Boolean( "Cmd.Electric.HiddenLineManualScopePanel.IsAllViewport",
				this.IsAllViewport );
			return;
		}

		//. -----------------------------------------------------------------
		public void InitContextPanel(HiddenLineManualScopePanel ribbonPanel)
		{
			// Height is fitted to the lowest child's bottom edge; with no children it would be 0.
			int bottomPosition = 0;
			foreach (Control control in this.Controls)
			{
				bottomPosition = System.Math.Max(control.Bottom, bottomPosition);
			}
			this.Height = bottomPosition;

			// Copied before contextRibbon is set, so the change here raises ScopeChanged but is
			// not written back.
			this.IsAllViewport = ribbonPanel.IsAllViewport;
			this.contextRibbon = ribbonPanel;
			return;
		}

		//. -----------------------------------------------------------------
		private void PanelRadioChangedHandler(object sender, EventArgs e)
		{
			// None leaves both labels as they are.
			switch (this.hiddenLineManualPanel.ProcessType)
			{
				case HiddenLineManualPanel.ProcessTypes.Create:
					this.allViewRadioButton.Text = "Omit in a plane view";
					this.currentViewRadioButton.Text = "Omit only in current view";
					break;
				case HiddenLineManualPanel.ProcessTypes.Release:
					this.allViewRadioButton.Text = "Reset in a plane view";
					this.currentViewRadioButton.Text = "Reset only in current view";
					break;
			}
			return;
		}

		//. -----------------------------------------------------------------
		private void PanelDisposedHandler(object sender, EventArgs e)
		{
			// Only the Disposed subscription is removed here before the reference is cleared.
			this.hiddenLineManualPanel.Disposed -= new EventHandler(PanelDisposedHandler);
			this.hiddenLineManualPanel = null;
			return;
		}

		//. -----------------------------------------------------------------
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Only the all-view button is wired to this, but its Checked flips on every switch
			// between the two buttons, so each change runs it.
			if (this.contextRibbon != null)
			{
				this.contextRibbon.IsAllViewport = this.IsAllViewport;
			}
			// Raised by ordinary and context panels alike, with empty event args.
			ScopeChanged?.Invoke( this, System.EventArgs.Empty );
			return;
		}

		//.-----------------------------------------------------------------
		private HiddenLineManualPanel hiddenLineManualPanel;
		HiddenLineManualScopePanel contextRibbon;
	}
}
